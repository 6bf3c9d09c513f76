/*
 * Numbers each UI form with an integer identifier, with Undefined at zero.
 */
using UnityEngine;

namespace SynoMex
{
    public enum UIFormId
    {
        Undefined = 0,//未定义的错误
        GameForm = 1,
        BurgerForm = 2,
        LevelUpForm = 3,
        TipMessageForm = 4,
        OfflineEarning = 5,
        /// <summary>
        /// From here the values are implicit and continue from 5, so SwitchScene is 6 and BossForm
        /// is 15.
        /// </summary>
        SwitchScene,
        ShopForm,
        SettingForm,
        ReviewForm,
        TaskForm,
        AdEarningForm,
        LoadingForm,
        NewGiftForm,
        AchievementForm,
        BossForm,
    }
}
