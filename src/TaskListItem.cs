/*
 * Draws one row of the task list and turns a click into a claim event. SetData fills the title,
 * icon, description, reward icon and progress bar from a DRTask and the saved progress, with one
 * layout for each task type. When progress reaches TaskTagValue the claim button is shown and
 * pulses; otherwise the locked panel and a partial bar are shown. A click rewinds the row's tweens
 * and plays its zoom. When the zoom completes, the row fires TaskItemEvent with itself as sender,
 * and TaskForm may then call SetData again on this same row. Sprites load asynchronously, so they
 * appear after SetData returns.
 */
using System;
using DG.Tweening;
using GameFramework;
using GameFramework.Event;
using GameFramework.Resource;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace SynoMex
{
    public class TaskListItem : MonoBehaviour
    {
        [SerializeField] private Image ImgIcon;
        [SerializeField] private Text TextDesc;
        [SerializeField] private Slider Slider;
        [SerializeField] private Button BtnGet;
        [SerializeField] private Image ImgReward;
        [SerializeField] private Image ImgLockedReward;
        [SerializeField] private Text RewardText;
        [SerializeField] private Image ImgScene;

        [SerializeField] private Text SpecialTitleText;
        [SerializeField] private Text TitleText;

        [SerializeField] private GameObject LockedPanel;

        /// <summary>
        /// Read by the click listener only when the event fires, so after SetData with a follow-up
        /// task the event carries the new task.
        /// </summary>
        private DRTask mTask = null;

        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        public void SetData(DRTask task)
        {
            mTask = task;
            // The progress label is the first Text found under the slider.
            var progressText = Slider.GetComponentInChildren<Text>();
            var textDesc = LocalizeFormatHelper.GetLocalizedString(task.TaskDesc);
            RewardText.text = task.RewardAmount.CustomString();
            int playerLevel = GameEntry.PersistentData.GetPlayerLevel();
            
            // Hidden on every call, because only a function-level task with a scene icon turns it
            // back on; this matters when a row is refilled.
            ImgScene.gameObject.SetActive(false);

            #region 设置奖励头像

            // One sprite is set on both the reward image and ImgLockedReward, so the locked and
            // unlocked states show the same reward.
            if (task.RewardType == TaskRewardType.Coin)
            {
                GameEntry.Resource.LoadAsset(AssetUtility.GetUITextureAssets("U_Icon_Coin_1"),
                    typeof(Sprite),
                    new LoadAssetCallbacks((assetName, asset, duration, userData) =>
                        {
                            var sp = (Sprite) asset;
                            ImgReward.sprite = sp;
                            ImgLockedReward.sprite = sp;
                        }
                    )
                );
            }
            else
            {
                GameEntry.Resource.LoadAsset(AssetUtility.GetUITextureAssets("U_Icon_Diamond_1"),
                    typeof(Sprite),
                    new LoadAssetCallbacks((assetName, asset, duration, userData) =>
                        {
                            var sp = (Sprite) asset;
                            ImgReward.sprite = sp;
                            ImgLockedReward.sprite = sp;
                        }
                    )
                );
            }

            // Player-level task: progress is the player level measured against TaskTagValue.
            if (task.TaskType == TaskType.PlayerLevelTask)
            {
                GameEntry.Resource.LoadAsset(AssetUtility.GetUITextureAssets(task.TaskIcon),
                    typeof(Sprite),
                    new LoadAssetCallbacks((assetName, asset, duration, userData) => { ImgIcon.sprite = (Sprite) asset; }
                    )
                );


                TitleText.transform.parent.gameObject.SetActive(true);
                SpecialTitleText.transform.parent.gameObject.SetActive(false);
                TitleText.text = LocalizeFormatHelper.GetLocalizedString("Task_Label_Player");

                //计算进度
                var tagValue = task.TaskTagValue;
                // At level 12 with a goal of 10, the bar is full and the label reads "10/10",
                // capped at the goal. At level 7 the bar is 0.7 and the label reads "7/10".
                if (playerLevel >= tagValue)
                {
                    Slider.value = 1;
                    progressText.text = string.Format("{0}/{1}", tagValue, tagValue);
                    EnableButton();
                }
                else
                {
                    // A locked row hides its button; EnableButton shows it again once the goal is
                    // reached.
                    LockedPanel.SetActive(true);
                    BtnGet.gameObject.SetActive(false);
                    // Both values are cast to float first; integer division would give 0 for every
                    // level below the goal.
                    Slider.value = (float) playerLevel / (float) tagValue;
                    progressText.text = string.Format("{0}/{1}", playerLevel, tagValue);
                    BtnGet.interactable = false;
                }

                // The player-level description is formatted with the goal value only.
                TextDesc.text = LocalizeFormatHelper.FormatValue(textDesc, tagValue);

            }
            else if (task.TaskType == TaskType.FunctionLevelTask)
            {
                TitleText.text = LocalizeFormatHelper.GetLocalizedString("Task_Label_Upgrade");
                SpecialTitleText.transform.parent.gameObject.SetActive(false);
                TitleText.transform.parent.gameObject.SetActive(true);
                // The scene id selects which scene's upgrade level is read below and which scene
                // name goes into the description.
                int sceneId = task.SceneId();
                int updateLevel = 0;

                int tagValue = task.TaskTagValue;

                // The scene image is shown only when the scene icon name is longer than one
                // character.
                if (task.SceneIcon.Length > 1)
                {
                    ImgScene.gameObject.SetActive(true);
                    GameEntry.Resource.LoadAsset(AssetUtility.GetUITextureAssets(task.SceneIcon),
                        typeof(Sprite),
                        new LoadAssetCallbacks((assetName, asset, duration, userData) => { ImgScene.sprite = (Sprite) asset; })
                    );
                }

                // FunctionType selects the saved level: 1 reads the burger price level, 2 reads
                // the speed level, and any other value reads the customer upgrade level. The icon
                // load is the same in all three branches.
                if (task.FunctionType() == 1)
                {
                    GameEntry.Resource.LoadAsset(AssetUtility.GetUITextureAssets(task.TaskIcon),
                        typeof(Sprite),
                        new LoadAssetCallbacks((assetName, asset, duration, userData) => { ImgIcon.sprite = (Sprite) asset; }
                        )
                    );

                    updateLevel = GameEntry.PersistentData.GetBurgerPriceLevel(sceneId);
                }
                else if (task.FunctionType() == 2)
                {
                    GameEntry.Resource.LoadAsset(AssetUtility.GetUITextureAssets(task.TaskIcon),
                        typeof(Sprite),
                        new LoadAssetCallbacks((assetName, asset, duration, userData) => { ImgIcon.sprite = (Sprite) asset; }
                        )
                    );

                    updateLevel = GameEntry.PersistentData.GetSpeedLevel(sceneId);
                }
                else
                {
                    GameEntry.Resource.LoadAsset(AssetUtility.GetUITextureAssets(task.TaskIcon),
                        typeof(Sprite),
                        new LoadAssetCallbacks((assetName, asset, duration, userData) => { ImgIcon.sprite = (Sprite) asset; }
                        )
                    );

                    updateLevel = GameEntry.PersistentData.GetCustomerUpgradeLevel(sceneId);
                }

                // Same progress rule as the player-level task, applied to the scene's upgrade
                // level.
                if (updateLevel >= tagValue)
                {
                    Slider.value = 1;
                    progressText.text = string.Format("{0}/{1}", tagValue, tagValue);
                    EnableButton();
                }
                else
                {
                    LockedPanel.SetActive(true);
                    BtnGet.gameObject.SetActive(false);
                    Slider.value = (float) updateLevel / (float) tagValue;
                    progressText.text = string.Format("{0}/{1}", updateLevel, tagValue);
                    BtnGet.interactable = false;
                }

                // The scene row supplies only the localized name, which fills the description
                // ahead of the goal value.
                var scene = GameEntry.DataTable.GetDataTable<DRScene>().GetDataRow(task.SceneId());

                string sceneName = LocalizeFormatHelper.GetLocalizedString(scene.Name);
                TextDesc.text = LocalizeFormatHelper.FormatValue(textDesc, sceneName, tagValue);

            }
            else if (task.TaskType == TaskType.DrinkLevelTask)
            {
                SpecialTitleText.transform.parent.gameObject.SetActive(false);
                TitleText.transform.parent.gameObject.SetActive(true);
                TitleText.text = LocalizeFormatHelper.GetLocalizedString("Task_Label_Drink");

                // Drink icons come from the item assets, not the UI textures.
                GameEntry.Resource.LoadAsset(AssetUtility.GetItemAsset(task.TaskIcon),
                    typeof(Sprite),
                    new LoadAssetCallbacks((assetName, asset, duration, userData) =>
                        {
                            var sp = (Sprite) asset;
                            var rectTransform = ImgIcon.gameObject.GetComponent<RectTransform>();
                            // The icon is resized to the sprite's own rect, so drink sprites of
                            // different sizes show at their native pixel size.
                            rectTransform.sizeDelta = new Vector2(sp.rect.size.x, sp.rect.size.y);
                            ImgIcon.sprite = sp;
                        }
                    )
                );


                // TaskTagType selects which drink level is read; TaskTagValue is the level to
                // reach.
                int drinkLevel = GameEntry.PersistentData.GetDrinkLevel(task.TaskTagType);
                int tagValue = task.TaskTagValue;
                if (drinkLevel >= tagValue)
                {
                    Slider.value = 1;
                    progressText.text = string.Format("{0}/{1}", tagValue, tagValue);
                    EnableButton();
                }
                else
                {
                    LockedPanel.SetActive(true);
                    BtnGet.gameObject.SetActive(false);
                    Slider.value = (float) drinkLevel / (float) tagValue;
                    progressText.text = string.Format("{0}/{1}", drinkLevel, tagValue);
                    BtnGet.interactable = false;
                }

                var scene = GameEntry.DataTable.GetDataTable<DRScene>().GetDataRow(task.SceneId());
                string sceneName = LocalizeFormatHelper.GetLocalizedString(scene.Name);
                // The drink description takes three values, in order: the scene name, DrinkNo and
                // the goal.
                TextDesc.text = LocalizeFormatHelper.FormatValue(textDesc, sceneName, task.DrinkNo(), tagValue);

            }
            else
            {
                // Special tasks swap title panels: the special title is shown and the normal one
                // hidden, which is the reverse of the other three types.
                SpecialTitleText.text = LocalizeFormatHelper.GetLocalizedString("Task_Label_Special");
                TitleText.transform.parent.gameObject.SetActive(false);
                SpecialTitleText.transform.parent.gameObject.SetActive(true);
                int shownCount = 0;
                int tagValue = task.TaskTagValue;
                // TaskTagType 1 counts VIP shows and any other value counts super burger shows;
                // TaskForm resets both counters when a special task is claimed.
                if (task.TaskTagType == 1)
                {
                    GameEntry.Resource.LoadAsset(AssetUtility.GetUITextureAssets(task.TaskIcon),
                        typeof(Sprite),
                        new LoadAssetCallbacks((assetName, asset, duration, userData) => { ImgIcon.sprite = (Sprite) asset; }
                        )
                    );
                    shownCount = GameEntry.PersistentData.GetVipShownCount();
                }
                else
                {
                    GameEntry.Resource.LoadAsset(AssetUtility.GetUITextureAssets(task.TaskIcon),
                        typeof(Sprite),
                        new LoadAssetCallbacks((assetName, asset, duration, userData) => { ImgIcon.sprite = (Sprite) asset; }
                        )
                    );

                    shownCount = GameEntry.PersistentData.GetSuperBurgerShownCnt();
                }

                if (shownCount >= tagValue)
                {
                    Slider.value = 1;
                    progressText.text = string.Format("{0}/{1}", tagValue, tagValue);
                    EnableButton();
                }
                else
                {
                    LockedPanel.SetActive(true);
                    BtnGet.gameObject.SetActive(false);
                    Slider.value = (float) shownCount / (float) tagValue;
                    progressText.text = string.Format("{0}/{1}", shownCount, tagValue);
                    BtnGet.interactable = false;
                }

                TextDesc.text = LocalizeFormatHelper.FormatValue(textDesc, tagValue);
            }

            #endregion

            // SetData can run again on the same row, so old listeners are removed first; otherwise
            // each refill would add another listener, and one click would fire several claim
            // events.
            BtnGet.onClick.RemoveAllListeners();
            BtnGet.GetComponentInChildren<Text>().text = LocalizeFormatHelper.GetLocalizedString("Button_Claim");
            BtnGet.onClick.AddListener(() =>
            {    
                // Disabled at once, so clicks during the zoom cannot start a second claim.
                BtnGet.interactable = false;
                //移除动画
                var anims = GetComponentsInChildren<DG.Tweening.DOTweenAnimation>();
                foreach (var an in anims)
                {
                    an.DORewind();
                }
                
                var zoomAnimation = GetComponent<DG.Tweening.DOTweenAnimation>();
                // Needs a DOTweenAnimation on the row itself. OnComplete replaces any earlier
                // completion callback, so repeated claims on a refilled row fire one event each.
                zoomAnimation.tween.OnComplete(() =>
                {
                    var e = ReferencePool.Acquire<TaskItemEvent>();
                    e.Task = mTask;
                    GameEntry.Event.Fire(this, e);
                });
                zoomAnimation.DOPlayById("Task_Zoom");
                
            });
        }

        /// <summary>
        /// TaskForm uses this as the start point of the coin or diamond effect.
        /// </summary>
        public RectTransform GetDiamondOrCoinTransform()
        {
            return this.ImgReward.rectTransform;
        }

        /// <summary>
        /// Undoes the locked state: hides LockedPanel, shows and enables the button, and starts its
        /// Button_Zoom tween.
        /// </summary>
        private void EnableButton()
        {
            LockedPanel.SetActive(false);
            BtnGet.gameObject.SetActive(true);
            BtnGet.interactable = true;
            var buttonAnimation = BtnGet.gameObject.GetComponent<DG.Tweening.DOTweenAnimation>();
            buttonAnimation.DOPlayById("Button_Zoom");
        }

        /// <summary>
        /// TaskForm destroys rows when a task chain ends and when the form closes; their tweens are
        /// rewound here.
        /// </summary>
        void OnDestroy()
        {
            #region 界面被销毁时，重置动画

            var anims = GetComponentsInChildren<DG.Tweening.DOTweenAnimation>();
            foreach (var an in anims)
            {
                an.DORewind();
            }

            #endregion
        }
    }
}
