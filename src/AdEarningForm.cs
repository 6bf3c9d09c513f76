using GameFramework;
using UnityEngine;
using UnityEngine.UI;

namespace SynoMex
{
    /// <summary>
    /// Offers a rewarded video that doubles the income for a while. A completed video adds the
    /// "Advertisement_Earning_Time" seconds to the ad boost, capped at "Advertisement_Earning_Max"
    /// seconds, and fires AdEarningEvent, on which GameForm shows x2 with its countdown. The guide
    /// is told when the form opens and closes.
    /// </summary>
    public class AdEarningForm : UGuiForm, IAdSource
    {
        /// <summary>
        /// GuideInstance points its hand at "Panel_Frame/Image_Button_AD/Button".
        /// </summary>
        [SerializeField]
        private Button VideoButton;
        [SerializeField]
        private Button CloseButton;
        [SerializeField]
        private Text DescText;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);

            VideoButton.onClick.AddListener(() =>
            {
                PlaySound(Constant.Sound.ButtonTap);
                HBSDKManager sdkManager = Global.SDKManager.GetComponent<HBSDKManager>();
                sdkManager.ShowRewardVideo(this, AdType.AdEarning);
            });
            CloseButton.onClick.AddListener(() =>
            {
                PlaySound(Constant.Sound.ButtonTap);
                Close();
            });
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            string desc = LocalizeFormatHelper.GetLocalizedString("AdEarning_Desc");
            DescText.text = LocalizeFormatHelper.FormatValue(desc, EarningSeconds() / 60, EarningMaxSeconds() / 60);

            //引导
            var component = ReferencePool.Acquire<SendToGuideSystemEvent>();
            component.Type = GuideEventType.AdFormOpen;
            component.Data = this;
            GameEntry.Event.Fire(this, component);
        }

        protected override void OnClose(object userData)
        {
            base.OnClose(userData);

            //引导
            var component = ReferencePool.Acquire<SendToGuideSystemEvent>();
            component.Type = GuideEventType.AdFormClose;
            GameEntry.Event.Fire(this, component);
        }

        /// <summary>
        /// The result may come after the form was closed; the boost is given all the same.
        /// </summary>
        public void AdEvent(bool played, AdType adType)
        {
            if (!played || adType != AdType.AdEarning)
            {
                return;
            }

            GameEntry.PersistentData.SetAdEarning(EarningSeconds(), EarningMaxSeconds());
            GameEntry.Event.Fire(this, ReferencePool.Acquire<AdEarningEvent>());

            HBSDKManager sdkManager = Global.SDKManager.GetComponent<HBSDKManager>();
            sdkManager.EarningAD.status = 1;
            sdkManager.SendEvent(SDKStatisticsEventType.EarningAD);

            if (Visible)
            {
                Close();
            }
        }

        private static int EarningSeconds()
        {
            return ParamSeconds("Advertisement_Earning_Time", 1800);
        }

        private static int EarningMaxSeconds()
        {
            return ParamSeconds("Advertisement_Earning_Max", 7200);
        }

        private static int ParamSeconds(string name, int defaultValue)
        {
            DRParam param = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == name);
            return param != null ? int.Parse(param.Value) : defaultValue;
        }

        protected override void AndroidBackButtonClicked()
        {
            base.AndroidBackButtonClicked();

            Close();
        }
    }
}
