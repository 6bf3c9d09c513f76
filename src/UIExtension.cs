using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace SynoMex
{
    /// <summary>
    /// 界面组件扩展。
    /// </summary>
    public static class UIExtension
    {
        /// <summary>
        /// Forms open in "Default"; tips open in "Tips", a group one depth above, so a tip stays
        /// over whatever form is open.
        /// </summary>
        public const string DefaultGroup = "Default";
        public const string TipsGroup = "Tips";

        /// <summary>
        /// Form prefab of each id, named after the class holding the form's logic where the id
        /// differs from it (NewGiftForm is FreshGift, SwitchScene is SwtichSceneForm), otherwise
        /// after the id. Undefined has none.
        /// </summary>
        private static readonly Dictionary<UIFormId, string> s_FormAssetNames = new Dictionary<UIFormId, string>
        {
            { UIFormId.GameForm, "GameForm" },
            { UIFormId.BurgerForm, "BurgerForm" },
            { UIFormId.LevelUpForm, "LevelUpForm" },
            { UIFormId.TipMessageForm, "TipMessageForm" },
            { UIFormId.OfflineEarning, "OfflineEarning" },
            { UIFormId.SwitchScene, "SwtichSceneForm" },
            { UIFormId.ShopForm, "ShopForm" },
            { UIFormId.SettingForm, "SettingForm" },
            { UIFormId.ReviewForm, "ReviewForm" },
            { UIFormId.TaskForm, "TaskForm" },
            { UIFormId.AdEarningForm, "AdEarningForm" },
            { UIFormId.LoadingForm, "LoadingForm" },
            { UIFormId.NewGiftForm, "FreshGift" },
            { UIFormId.AchievementForm, "AchievementForm" },
            { UIFormId.BossForm, "BossForm" },
        };

        /// <summary>
        /// Opens the form of this id and returns its serial id. Only tips may be open more than
        /// once: asking for any other form while it is open or loading returns null and opens
        /// nothing. No form pauses the forms it covers.
        /// </summary>
        public static int? OpenUIForm(this UIComponent uiComponent, UIFormId uiFormId, object userData = null)
        {
            string assetName;
            if (!s_FormAssetNames.TryGetValue(uiFormId, out assetName))
            {
                Log.Warning("UI form '{0}' has no form asset.", uiFormId.ToString());
                return null;
            }

            string assetPath = AssetUtility.GetUIFormAsset(assetName);
            bool isTip = uiFormId == UIFormId.TipMessageForm;
            if (!isTip && (uiComponent.IsLoadingUIForm(assetPath) || uiComponent.HasUIForm(assetPath)))
            {
                return null;
            }

            string groupName = isTip ? TipsGroup : DefaultGroup;
            if (!uiComponent.HasUIGroup(groupName))
            {
                uiComponent.AddUIGroup(groupName, isTip ? 1 : 0);
            }

            return uiComponent.OpenUIForm(assetPath, groupName, Constant.AssetPriority.UIFormAsset, false, userData);
        }

        public static void CloseUIForm(this UIComponent uiComponent, UGuiForm uiForm)
        {
            uiComponent.CloseUIForm(uiForm.UIForm);
        }

        /// <summary>
        /// Moves the group's alpha from its current value to alpha over duration seconds of game
        /// time, ending exactly on alpha.
        /// </summary>
        public static IEnumerator FadeToAlpha(this CanvasGroup canvasGroup, float alpha, float duration)
        {
            float time = 0f;
            float originalAlpha = canvasGroup.alpha;
            while (time < duration)
            {
                time += Time.deltaTime;
                canvasGroup.alpha = Mathf.Lerp(originalAlpha, alpha, time / duration);
                yield return new WaitForEndOfFrame();
            }

            canvasGroup.alpha = alpha;
        }

        /// <summary>
        /// Restarts the coin icon's tween of this id ("Coin_Zoom", "Resource_Zoom").
        /// </summary>
        public static void PlayCoinAnimation(this Image image, string tweenId)
        {
            RestartTween(image, tweenId);
        }

        /// <summary>
        /// Restarts the diamond icon's tween of this id ("Coin_Zoom", "Resource_Zoom").
        /// </summary>
        public static void PlayDiamondAnimation(this Image image, string tweenId)
        {
            RestartTween(image, tweenId);
        }

        private static void RestartTween(Image image, string tweenId)
        {
            if (image == null)
            {
                return;
            }

            DOTweenAnimation animation = image.GetComponent<DOTweenAnimation>();
            if (animation != null)
            {
                animation.DORestartById(tweenId);
            }
        }
    }
}
