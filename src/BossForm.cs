/*
 * Shows a challenge panel whose layout depends on an integer state passed at opening: 1 for a
 * normal visit, 2 after a win, 3 after a loss. OnOpen picks the current challenge, or the next
 * available one when none is current, loads its boss prefab asynchronously, fills the reward
 * panels and progress markers, and wires the three buttons. SetupCDMode and its CDTimeCo coroutine
 * choose between the start and wait images from the last claim time, which the claim button saves.
 * AnimateClose defers Close and the follow-up event until the shadow-out tween completes, and
 * OnClose rewinds every tween and destroys the loaded boss.
 */
using DG.Tweening;
using GameFramework;
using GameFramework.Event;
using GameFramework.Resource;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace SynoMex
{
    public class BossForm : UGuiForm
    {
        [SerializeField]
        private Image StartImage;
        [SerializeField]
        private Image WaitImage;
        [SerializeField]
        private Image ClaimImage;
        [SerializeField]
        private Button CloseButton;
        [SerializeField]
        private Button StartButton;
        [SerializeField]
        private Button ClaimButton;
        [SerializeField]
        private Text CDText;
        [SerializeField]
        private GameObject PanelVictory;
        [SerializeField]
        private GameObject PanelFrame;
        [SerializeField]
        private GameObject PanelWin;
        [SerializeField]
        private GameObject ImageLose;
        [SerializeField]
        private GameObject PanelBigBoss;
        [SerializeField]
        private GameObject PanelSmallBoss;
        [SerializeField]
        private Image BigBossImage;
        [SerializeField]
        private Image SmallBossImage;
        /// <summary>
        /// Read in parallel with ImageFinishObjects by the same index, and element 5 is addressed
        /// directly, so both arrays need equal lengths and at least six entries.
        /// </summary>
        [SerializeField]
        private GameObject[] ImageOpenObjects;
        [SerializeField]
        private GameObject[] ImageFinishObjects;
        [SerializeField]
        private GameObject PanelCoin;
        [SerializeField]
        private Text CoinText;
        [SerializeField]
        private GameObject PanelDiamond;
        [SerializeField]
        private Text DiamondText;
        [SerializeField]
        private Text SceneNameText;
        [SerializeField]
        private Text BossNumberText;
        [SerializeField]
        private GameObject ChallengesClearPanel;
        [SerializeField]
        private Text NextSceneNameText;

        /// <summary>
        /// Created in a load callback under one of the boss images and destroyed in OnClose, so
        /// reopening does not leave an earlier instance beside the new one.
        /// </summary>
        private GameObject DynBoss;
        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // Unboxing throws if userData is not a boxed int; a value other than 1, 2 or 3 leaves
            // the start, wait and claim images as they were.
            int state = (int)userData;
            DOTweenAnimation shadowIn = GetComponents<DOTweenAnimation>().FirstOrDefault(p => p.id == "Shadow_In");
            shadowIn.DORestartById("Shadow_In");

            DRChallenge CurrChallenge = DRChallenge.CurrentChallenge();
            PanelWin.SetActive(false);
            ImageLose.SetActive(false);
            ChallengesClearPanel.SetActive(false);
            if (state == 1)
            {
                PanelFrame.SetActive(true);
                PanelVictory.SetActive(false);
                SetupCDMode();
                PanelVictory.SetActive(false);
            }
            else if (state == 2)
            {
                StartImage.gameObject.SetActive(false);
                WaitImage.gameObject.SetActive(false);
                ClaimImage.gameObject.SetActive(true);

                PanelWin.SetActive(true);
                PanelFrame.SetActive(false);
                PanelVictory.SetActive(true);

                DOTweenAnimation winIn = PanelVictory.GetComponents<DOTweenAnimation>().FirstOrDefault(p => p.id == "Frame_WinIn");
                winIn.DORestartById("Frame_WinIn");
            }
            else if (state == 3)
            {
                ImageLose.SetActive(true);
                PanelWin.SetActive(false);
                DOTweenAnimation loseZoom = ImageLose.GetComponent<DOTweenAnimation>();
                loseZoom.DORestartById("Lose_Zoom");
                SetupCDMode();
            }

            // With no current challenge the form falls back to the next available one and shows
            // the cleared panel; if there is none either, it starts closing and returns, leaving
            // the rest of the form unfilled.
            bool NowChallengesClearFlag = false;
            if(CurrChallenge == null)
            {
                NowChallengesClearFlag = true;
                CurrChallenge = DRChallenge.NextAvailableChallenge();

                if (CurrChallenge == null)
                {
                    AnimateClose();
                    return;
                }
            }

            if (NowChallengesClearFlag)
            {
                StartImage.gameObject.SetActive(false);
                ClaimImage.gameObject.SetActive(false);
                WaitImage.gameObject.SetActive(false);
                ChallengesClearPanel.SetActive(true);
            }
            if (CurrChallenge.FinalBoss)
            {
                PanelBigBoss.SetActive(true);
                PanelSmallBoss.SetActive(false);
                // The load completes later, so DynBoss stays null and the show tween waits until
                // the callback has created the instance.
                GameEntry.Resource.LoadAsset(AssetUtility.GetUIBossAssets(CurrChallenge.UIPrefab), typeof(GameObject), new LoadAssetCallbacks((assetName, asset, duration, userData) =>
                {
                    DynBoss = GameObject.Instantiate((GameObject)asset, BigBossImage.transform);
                    BigBossImage.GetComponent<DOTweenAnimation>().DOPlayById("Boss_show");
                }));

            }
            else
            {
                PanelBigBoss.SetActive(false);
                PanelSmallBoss.SetActive(true);
                GameEntry.Resource.LoadAsset(AssetUtility.GetUIBossAssets(CurrChallenge.UIPrefab), typeof(GameObject), new LoadAssetCallbacks((assetName, asset, duration, userData) =>
                {
                    DynBoss = GameObject.Instantiate((GameObject)asset, SmallBossImage.transform);
                    var ani = PanelSmallBoss.GetComponentsInChildren<DOTweenAnimation>().FirstOrDefault(p => p.id == "Table_show");
                    ani.DOPlayById("Table_show");
                }));
            }
            List<Pair<RewardType, BigInteger>> rewards = CurrChallenge.GetRewards();
            // A single reward shows only its own panel, and one of any other type changes neither
            // panel. Any other count, an empty list included, shows both panels and sets text only
            // for the types present.
            if(rewards.Count == 1)
            {
                if(rewards[0].First == RewardType.Coin)
                {
                    PanelDiamond.SetActive(false);
                    PanelCoin.SetActive(true);
                    CoinText.text = rewards[0].Second.CustomString();
                }
                else if(rewards[0].First == RewardType.Diamond)
                {
                    PanelDiamond.SetActive(true);
                    PanelCoin.SetActive(false);
                    DiamondText.text = rewards[0].Second.CustomString();
                }
            }
            else
            {
                PanelCoin.SetActive(true);
                PanelDiamond.SetActive(true);
                foreach(var reward in rewards)
                {
                    if (reward.First == RewardType.Coin)
                    {
                        CoinText.text = reward.Second.CustomString();
                    }
                    else if (reward.First == RewardType.Diamond)
                    {
                        DiamondText.text = reward.Second.CustomString();
                    }
                }
            }

            int allCount = 0;
            int index = CurrChallenge.CurrentChallengeIndex(out allCount);
            if (state == 2)
            {
                // After a win the challenge just beaten counts as finished, so progress moves one
                // step.
                index++;
            }
            for(int i = 0; i < ImageOpenObjects.Length; i++)
            {
                // Slots from allCount - 1 upward are hidden, except slot 5, which stands for the
                // last challenge. Example: allCount 4, index 1, state 1 gives slot 0 finished,
                // slots 1 and 2 open, slots 3 and 4 hidden, slot 5 open.
                if(i >= allCount - 1 && i != 5)
                {
                    ImageOpenObjects[i].SetActive(false);
                    ImageFinishObjects[i].SetActive(false);
                }
                else if(i < index)
                {
                    ImageOpenObjects[i].SetActive(false);
                    ImageFinishObjects[i].SetActive(true);
                }
                else
                {
                    ImageOpenObjects[i].SetActive(true);
                    ImageFinishObjects[i].SetActive(false);
                }
            }
            if(state == 2)
            {
                // In the loop slot 5 is marked finished only when index exceeds 5, so here it is
                // marked when the challenge just beaten was the last one and index has reached
                // allCount.
                if(index == allCount)
                {
                    ImageOpenObjects[5].SetActive(false);
                    ImageFinishObjects[5].SetActive(true);
                }
            }

            // Undoes the win increment so the zoom and the shown number point at the challenge
            // just played. Example: allCount 4, state 2, index 3 raised to 4 gives needAniIndex 3,
            // equal to allCount - 1, so slot 5 zooms and BossNumberText shows 4.
            var needAniIndex = state == 2 ? index - 1 : index;
            if(needAniIndex == (allCount - 1))
            {
                ImageOpenObjects[5].GetComponent<DOTweenAnimation>().DOPlayById("Level_Zoom");
            }
            else
            {
                ImageOpenObjects[needAniIndex].GetComponent<DOTweenAnimation>().DOPlayById("Level_Zoom");
            }
            // OnOpen runs on every opening, so old listeners are removed first; otherwise one
            // click would fire once per earlier opening.
            CloseButton.onClick.RemoveAllListeners();
            CloseButton.onClick.AddListener(() =>
            {
                AnimateClose();
            });
            StartButton.onClick.RemoveAllListeners();
            StartButton.onClick.AddListener(() =>
            {
                AnimateClose(1);
            });
            ClaimButton.onClick.RemoveAllListeners();
            ClaimButton.onClick.AddListener(() =>
            {
                // Stores the time that SetupCDMode later measures the cooldown from.
                GameEntry.PersistentData.SetPrevBossTime();
                AnimateClose(2);
            });

            var sceneKey = string.Format("Scene_Name_Stage{0}", CurrChallenge.SceneId);
            var sceneName = LocalizeFormatHelper.GetLocalizedString(sceneKey);
            this.SceneNameText.text = sceneName + " - ";
            this.BossNumberText.text = string.Format("{0}", needAniIndex + 1);
            this.NextSceneNameText.text = sceneName;
        }

        private void SetupCDMode()
        {
            DateTime prevTime = GameEntry.PersistentData.GetPrevBossTime();
            // Default cooldown in seconds when the parameter table has no Challenge_ColdTime row;
            // int.Parse throws if that row's value is not an integer.
            int coldTime = 300;
            DRParam param = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Challenge_ColdTime");
            if (param != null)
            {
                coldTime = int.Parse(param.Value);
            }
            double seconds = (DateTime.Now - prevTime).TotalSeconds;
            // Remaining time is truncated to whole seconds. Example: coldTime 300 and 120.7 s
            // elapsed counts down from 180. Elapsed exactly equal to coldTime takes the wait
            // branch with 0, and the coroutine shows the start image at once.
            if (seconds > coldTime)
            {
                StartImage.gameObject.SetActive(true);
                WaitImage.gameObject.SetActive(false);
                ClaimImage.gameObject.SetActive(false);
            }
            else
            {
                StartImage.gameObject.SetActive(false);
                WaitImage.gameObject.SetActive(true);
                ClaimImage.gameObject.SetActive(false);
                StartCoroutine(CDTimeCo(coldTime - (int)seconds));
            }
        }

        IEnumerator CDTimeCo(int seconds)
        {
            while(seconds > 0)
            {
                // Formats before decrementing, so 180 first reads 03:00 and the last value shown
                // is 00:01.
                CDText.text = String.Format("{0:D2}:{1:D2}", seconds / 60, seconds % 60);
                --seconds;
                yield return new WaitForSeconds(1f);
            }
            WaitImage.gameObject.SetActive(false);
            // Start reappears only while the cleared panel is not shown, keeping the choice OnOpen
            // made for that panel.
            StartImage.gameObject.SetActive(!ChallengesClearPanel.activeSelf);
        }

        /// <summary>
        /// Flag 0 only closes, 1 also fires StartChallenge, 2 also fires ChallengeClaimed and plays
        /// the win-out tween. Shadow_Out is not played here; Close and the event wait for it to
        /// complete. OnComplete replaces any earlier callback on that tween, so the last call's
        /// flag is the one used.
        /// </summary>
        private void AnimateClose(int flag = 0)
        {

            DOTweenAnimation shadowOut = GetComponentsInChildren<DOTweenAnimation>().FirstOrDefault(p => p.id == "Shadow_Out");
            shadowOut.tween.OnComplete(()=>
            {
                Close();
                if (flag == 1)
                {
                    CommonEvent e = ReferencePool.Acquire<CommonEvent>();
                    e.EventType = CommonEventType.StartChallenge;
                    GameEntry.Event.Fire(this, e);
                }
                else if (flag == 2)
                {
                    CommonEvent e = ReferencePool.Acquire<CommonEvent>();
                    e.EventType = CommonEventType.ChallengeClaimed;
                    GameEntry.Event.Fire(this, e);
                }
            });
            DOTweenAnimation contentOut = GetComponentsInChildren<DOTweenAnimation>().FirstOrDefault(p => p.id == "Frame_ContentOut");
            contentOut.DORestartById("Frame_ContentOut");
            if (flag == 2)
            {
                DOTweenAnimation winOut = GetComponentsInChildren<DOTweenAnimation>().FirstOrDefault(p => p.id == "Frame_WinOut");
                winOut.DORestartById("Frame_WinOut");
            }
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        protected override void OnClose(object userData)
        {
            base.OnClose(userData);
            // Passing true includes inactive children, so tweens on hidden panels are reset too
            // and the next opening plays them from their start.
            DOTweenAnimation[] allAnimations = GetComponentsInChildren<DOTweenAnimation>(true);
            foreach (var anim in allAnimations)
            {
                anim.DORewind();
            }
            //dynamic object destroy
            if(DynBoss != null)
            {
                GameObject.Destroy(DynBoss);
            }
        }
    }
}
