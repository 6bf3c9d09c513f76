using GameFramework;
using UnityEngine;
using UnityEngine.UI;

namespace SynoMex
{
    /// <summary>
    /// Opened by ProcedureMain on PlayerLevelUpgrade, after the level is saved: shows the new level
    /// and the Reward of its DRPlayerLevel row. Taking the reward adds it to the coins. Either way
    /// the form fires GotLevelBonus with ExtraData true when taken and false when closed without
    /// it, and ProcedureMain shows an interstitial for false.
    /// </summary>
    public class LevelUpForm : UGuiForm
    {
        [SerializeField]
        private Text LevelText;
        [SerializeField]
        private Text RewardText;
        [SerializeField]
        private Button ClaimButton;
        [SerializeField]
        private Button CloseButton;

        private BigInteger m_Reward;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);

            ClaimButton.onClick.AddListener(() =>
            {
                Finish(true);
            });
            CloseButton.onClick.AddListener(() =>
            {
                Finish(false);
            });
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            int level = GameEntry.PersistentData.GetPlayerLevel();
            DRPlayerLevel levelRow = GameEntry.DataTable.GetDataTable<DRPlayerLevel>().GetDataRow(level);
            // A level past the table's last row pays nothing.
            m_Reward = 0;
            if (levelRow != null)
            {
                m_Reward = levelRow.Reward;
            }

            string title = LocalizeFormatHelper.GetLocalizedString("Level_Level");
            LevelText.text = LocalizeFormatHelper.FormatValue(title, level);
            RewardText.text = "+" + m_Reward.CustomString();
            PlaySound(Constant.Sound.LevelUp);
        }

        /// <summary>
        /// The buttons close the form at once, so each opening fires GotLevelBonus once.
        /// </summary>
        private void Finish(bool taken)
        {
            if (taken)
            {
                PlaySound(Constant.Sound.GotCoin);
                BigInteger coins = GameEntry.PersistentData.GetCoinCount();
                GameEntry.PersistentData.SetCoinCount(coins + m_Reward);
            }
            else
            {
                PlaySound(Constant.Sound.ButtonTap);
            }

            CommonEvent ce = ReferencePool.Acquire<CommonEvent>();
            ce.EventType = CommonEventType.GotLevelBonus;
            ce.ExtraData = taken;
            GameEntry.Event.Fire(this, ce);

            Close();
        }

        protected override void AndroidBackButtonClicked()
        {
            base.AndroidBackButtonClicked();

            Finish(false);
        }
    }
}
