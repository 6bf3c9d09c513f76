/*
 * A form subclass holding inspector-assigned UI references and private state fields; its only
 * behaviour is OnInit, which defers to the base form.
 */
using DG.Tweening;
using GameFramework;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace SynoMex
{
    public class BurgerForm : UGuiForm
    {
        /// <summary>
        /// Private fields marked [SerializeField] are serialized by Unity and set in the inspector;
        /// unmarked fields are not serialized and keep their C# defaults until code assigns them.
        /// </summary>
        [SerializeField]
        private Text BurgerNameText;
        [SerializeField]
        private Image BurgerLockedImage;
        [SerializeField]
        private Slider LevelSlider;
        [SerializeField]
        private Text LevelText;
        [SerializeField]
        private Text PriceText;
        [SerializeField]
        private Text TimeText;
        [SerializeField]
        private Transform ResourceListPanel;
        [SerializeField]
        private Button CloseButton;
        [SerializeField]
        private GameObject MatItem;
        [SerializeField]
        private Image LevelButtonCont;
        [SerializeField]
        private Button ButtonLevelUp;
        [SerializeField]
        private Button DisabledButton;
        [SerializeField]
        private Image MaxPanel;
        [SerializeField]
        private Image BurgerCont;
        [SerializeField]
        private Image DisableButtonCont;
        [SerializeField]
        private Button NoCoinButton;
        [SerializeField]
        private Sprite[] BurgerStarEnableImages;
        [SerializeField]
        private Sprite[] BurgerStarDisableImages;

        /// <summary>
        /// Not serialized, so these start at 0 and false on every instance.
        /// </summary>
        private int _LevelCurrStar;
        private bool _PlayAnimation;

        [SerializeField]
        private Image LevelCurrStarImage;
        [SerializeField]
        private Image LevelNextStarImage;
        [SerializeField]
        private Text LevelNextRemainText;
        [SerializeField]
        private Text LevelNextPriceText;
        [SerializeField]
        private Image LevelNextPriceArrowImage;
        [SerializeField]
        private Text LevelNextCDText;
        [SerializeField]
        private Image LevelNextCDArrowImage;
        [SerializeField]
        private Text LevelNextInfoText;
        [SerializeField]
        private Button PrevBurgerButton;
        [SerializeField]
        private Button NextBurgerButton;

        /// <summary>
        /// No initializer, so it starts at 0, the int default.
        /// </summary>
        private int prevDynBurgerPrefabId;

        private DRDrink mDrink;
        /// <summary>
        /// Initialized to false explicitly, which matches the bool default.
        /// </summary>
        private bool burgerUnlocked = false;
        private string levelFormat;

        /// <summary>
        /// Reference fields without initializers, so this and the fields below it are null until
        /// code assigns them.
        /// </summary>
        private List<GameObject> materials;
        private string unlockBurgerLevelFormat;
        private Text disableButtonText;
        private ArrayList dynamicBurgerList;

        private int workStationIndex;

        /// <summary>
        /// Only forwards to the base OnInit, which keeps the framework's own form setup.
        /// </summary>
        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
        }
    }
}
