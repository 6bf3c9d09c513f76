using GameFramework;
using UnityEngine;
using UnityEngine.UI;

namespace SynoMex
{
    /// <summary>
    /// Opened by Global.CheckOfflineReward, once per run, with the BigInteger coins earned while
    /// the app was away. Taking them adds them to the coins and fires GotOfflineBonus, which
    /// ProcedureMain answers by refreshing the main form and arming the new-player gift.
    /// </summary>
    public class OfflineEarning : UGuiForm
    {
        [SerializeField]
        private Text CoinText;
        [SerializeField]
        private Button ClaimButton;

        private BigInteger m_Coins;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);

            ClaimButton.onClick.AddListener(Claim);
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            m_Coins = (BigInteger)userData;
            CoinText.text = "+" + m_Coins.CustomString();
        }

        private void Claim()
        {
            PlaySound(Constant.Sound.GotCoin);
            BigInteger coins = GameEntry.PersistentData.GetCoinCount();
            GameEntry.PersistentData.SetCoinCount(coins + m_Coins);

            CommonEvent ce = ReferencePool.Acquire<CommonEvent>();
            ce.EventType = CommonEventType.GotOfflineBonus;
            GameEntry.Event.Fire(this, ce);

            Close();
        }

        /// <summary>
        /// The coins cannot be refused, so the back key takes them too.
        /// </summary>
        protected override void AndroidBackButtonClicked()
        {
            base.AndroidBackButtonClicked();

            Claim();
        }
    }
}
