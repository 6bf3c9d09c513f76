/*
 * Shows the player's level, coin count and diamond count, and animates changes to the two counts.
 * OnOpen fills the texts, subscribes to BurgerOutEvent, wires the close button and starts
 * asynchronous loads that each create three copies of a reward particle effect under the form.
 * AddCoins and AddDiamond can send a free effect toward tagTransform, which Set*EffectPosition
 * must set beforehand. They update the stored count and restart a coroutine that counts the shown
 * number to its new value over 0.5 seconds. OnClose destroys the effect copies and removes the
 * subscription.
 */
using DG.Tweening;
using GameFramework;
using GameFramework.Event;
using GameFramework.Resource;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SynoMex
{
    public class StatusFormBase : IPxLayout
    {
        [SerializeField]
        protected Button CloseButton;
        [SerializeField]
        protected Text CoinText;
        [SerializeField]
        protected Text DiamondText;
        [SerializeField]
        protected Text LevelTitleText;

        /// <summary>
        /// Handle of the running diamond count animation, so AddDiamond can stop it before starting
        /// another and two coroutines never write DiamondText at once.
        /// </summary>
        [SerializeField]
        protected Coroutine diamondCoroutine;

        /// <summary>
        /// Same role as diamondCoroutine, for CoinText.
        /// </summary>
        protected Coroutine coinCoroutine;

        private GameObject[] coinEffects;
        private GameObject[] diamondEffects;

        /// <summary>
        /// Shared by the coin and diamond effects, so whichever Set*EffectPosition call ran last
        /// decides where the next effect flies.
        /// </summary>
        private RectTransform tagTransform;
        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            InitStatusBarText();

            // OnClose removes this handler again; without that it would keep firing after the form
            // closes.
            GameEntry.Event.Subscribe(BurgerOutEvent.EventId, OnBurgerOut);

            // OnOpen runs on every opening, so clearing first keeps one click from playing the
            // sound and calling Close several times.
            CloseButton.onClick.RemoveAllListeners();
            CloseButton.onClick.AddListener(() =>
            {
                GameEntry.Sound.PlaySound(Constant.Sound.ButtonTap);

                Close();
            });
            // Both arrays are replaced on every opening, so an array's identity marks which
            // opening it belongs to.
            coinEffects = new GameObject[3];
            diamondEffects = new GameObject[3];
            // Captures this opening's array; after a close and reopen, coinEffects holds a new
            // array and the comparison in each callback fails.
            var effects = coinEffects;

            // Loading is asynchronous, so the arrays stay null-filled until the callbacks run; a
            // load that completes after this opening was closed makes no effect.
            GameEntry.Resource.LoadAsset(AssetUtility.GetEffectAssets("P_GetReward_Coin"), new LoadAssetCallbacks(
                    (assetName, asset, duration, userData) =>
                    {
                        if (!Available || effects != coinEffects)
                            return;
                        coinEffects[0] = Object.Instantiate((GameObject)asset, transform);
                        coinEffects[1] = Object.Instantiate((GameObject)asset, transform);
                        coinEffects[2] = Object.Instantiate((GameObject)asset, transform);
                    }
                  ));

            GameEntry.Resource.LoadAsset(AssetUtility.GetEffectAssets("P_GetReward_Diamond"), new LoadAssetCallbacks(
                    (assetName, asset, duration, userData) =>
                    {
                        // Compares against coinEffects too; both arrays are replaced together, so
                        // the coin array alone identifies the opening.
                        if (!Available || effects != coinEffects)
                            return;
                        diamondEffects[0] = Object.Instantiate((GameObject)asset, transform);
                        diamondEffects[1] = Object.Instantiate((GameObject)asset, transform);
                        diamondEffects[2] = Object.Instantiate((GameObject)asset, transform);
                    }
                   ));
        }

        private void OnBurgerOut(object sender, GameFrameworkEventArgs e)
        {
            var ev = e as BurgerOutEvent;
            // saved defaults to true, so the stored count is taken to already include these coins
            // and is only animated.
            AddCoins(ev.AddedCoin);
        }

        protected virtual void InitStatusBarText()
        {
            var title = LocalizeFormatHelper.GetLocalizedString("Level_Level");
            // The localized title is a format string that receives the player level.
            LevelTitleText.text = LocalizeFormatHelper.FormatValue(title, GameEntry.PersistentData.GetPlayerLevel());

            CoinText.text = GameEntry.PersistentData.GetCoinCount().CustomString();

            UpdateDiamondText();
        }

        /// <summary>
        /// Counts DiamondText from orgDiamond to orgDiamond + diff over duration seconds. For a
        /// loss, Lerp(1, 0, 1 - p) equals p, so t rises from 0 to 1 in both directions.
        /// </summary>
        IEnumerator AddDiamondCo(float duration, int orgDiamond, int diff)
        {
            var time = 0f;
            var increase = true;
            if(diff < 0)
            {
                increase = false;
            }else if(diff == 0)
            {
                StopCoroutine(diamondCoroutine);
                yield return null;
            }
            else
            {
                // The zoom animation plays only for gains.
                DiamondText.GetComponentInChildren<Image>().PlayDiamondAnimation("Coin_Zoom");
            }
            while (time < duration)
            {
                time += Time.deltaTime;
                float t;
                if (increase)
                    t = Mathf.Lerp(0f, 1f, time / duration);
                else
                    t = Mathf.Lerp(1f, 0f, 1f- time / duration);

                // Example: diff 10, orgDiamond 50, 0.2 of 0.5 seconds gone gives t 0.4 and shows
                // 54. The cast truncates toward zero, so diff -7 at t 0.5 gives -3.
                var s = (int)(diff * t);
                DiamondText.text = (orgDiamond+s).ToString();
                yield return new WaitForEndOfFrame();
            }

            // Sets the exact final value once the loop has ended.
            DiamondText.text = (orgDiamond + diff).ToString();
        }

        /// <summary>
        /// Returns the first copy whose particle system is not playing, or null when all three are
        /// busy or not loaded yet.
        /// </summary>
        GameObject PickCoinEffect()
        {
            GameObject obj = null;
            foreach(var item in coinEffects)
            {
                // The entries are null until the asynchronous load has finished; such an entry is
                // skipped like a busy one.
                if (item == null || item.GetComponent<ParticleSystem>().isPlaying)
                    continue;

                obj = item;
                break;
            }
            return obj;
        }

        GameObject PickDiamondEffect()
        {
            GameObject obj = null;
            foreach (var item in diamondEffects)
            {
                if (item == null || item.GetComponent<ParticleSystem>().isPlaying)
                    continue;

                obj = item;
                break;
            }
            return obj;
        }

        /// <summary>
        /// Puts the first free effect at the world position of the given transform and stores
        /// target for the next AddDiamond. Because both pick the first free copy, that call gets
        /// the same copy unless it started playing in between.
        /// </summary>
        protected void SetDiamondEffectPosition(Transform transform, RectTransform target)
        {
            var effect = PickDiamondEffect();
            if (effect != null)
            {
                effect.transform.position = transform.position;
                tagTransform = target;
            }
        }

        protected void SetCoinEffectPosition(Transform transform, RectTransform target)
        {
            var effect = PickCoinEffect();
            if (effect != null)
            {
                effect.transform.position = transform.position;
                tagTransform = target;
            }
        }

        protected virtual void AddDiamond(int diff)
        {
            var effect = PickDiamondEffect();
            // A missing free copy or a diff that is not a gain skips the effect and the sound, but
            // the count still changes.
            if (effect != null && diff > 0)
            {
                var par = effect.GetComponent<ParMove>();
                par.Play(tagTransform);
                PlaySound(Constant.Sound.GotDiamond);
            }

            // Read before saving, so the animation starts from the old total.
            var diamondCount = GameEntry.PersistentData.GetDiamondCount();

            if (diamondCoroutine != null)
            {
                StopCoroutine(diamondCoroutine);
            }

            diamondCoroutine = StartCoroutine(AddDiamondCo(0.5f, diamondCount, diff));

            // The stored total changes at once; only the display catches up over 0.5 seconds.
            GameEntry.PersistentData.SetDiamondCount(diamondCount + diff);
            // Other listeners learn of the change through this event.
            var ce = ReferencePool.Acquire<CommonEvent>();
            ce.EventType = CommonEventType.DiamondChanged;
            GameEntry.Event.Fire(this, ce);
        }

        /// <summary>
        /// BigInteger cannot be multiplied by a float, so the progress becomes a whole percent from
        /// 0 to 100. Example: diff 1000 at progress 0.337 gives t 33 and s 330.
        /// </summary>
        IEnumerator AddCoinsCo(float duration, BigInteger orgCoin, BigInteger diff)
        {
            var time = 0f;
            var increase = true;
            if(diff < 0)
            {
                increase = false;
            }else if (diff == 0)
            {
                StopCoroutine(coinCoroutine);
                yield return null;
            }else
            {
                CoinText.GetComponentInChildren<Image>().PlayCoinAnimation("Coin_Zoom");
            }
            while (time < duration)
            {
                time += Time.deltaTime;
                int t;
                if (increase)
                    t = (int)(Mathf.Lerp(0f, 1f, time / duration)*100);
                else
                    t = (int)(Mathf.Lerp(1f, 0f, 1f - time / duration)*100);

                BigInteger s = (diff * t) / 100;
                
                CoinText.text = ((orgCoin + s)).CustomString();
                yield return new WaitForEndOfFrame();
            }

            CoinText.text = (orgCoin + diff).CustomString();
        }

        /// <summary>
        /// With saved true, the stored total already holds the new value, so diff is subtracted to
        /// get the start and nothing is written. Example: stored 500 after a saved gain of 100
        /// animates from 400 to 500. With saved false, the total is written and gains play the
        /// effect and sound.
        /// </summary>
        protected virtual void AddCoins(BigInteger diff, bool saved = true)
        {
            if (saved == false && diff > 0)
            {
                var effect = PickCoinEffect();
                if (effect != null)
                {
                    var par = effect.GetComponent<ParMove>();
                    par.Play(tagTransform);
                }
                PlaySound(Constant.Sound.TaskCoin);
            }

            var coinCount = GameEntry.PersistentData.GetCoinCount();
            if (saved)
            {
                coinCount -= diff;
            }
            else
            {
                GameEntry.PersistentData.SetCoinCount(coinCount + diff);
            }

            // The new animation starts from the stored total, not from the number currently shown.
            if (coinCoroutine != null)
            {
                StopCoroutine(coinCoroutine);
            }

            coinCoroutine = StartCoroutine(AddCoinsCo(0.5f, coinCount, diff));
        }

        protected virtual void UpdateDiamondText()
        {
            // A plain number, unlike the coin text, which goes through CustomString.
            DiamondText.text = string.Format("{0}", GameEntry.PersistentData.GetDiamondCount());
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        protected override void OnClose(object userData)
        {
            base.OnClose(userData);
            // Destroys the copies made during this opening; the next OnOpen creates new arrays and
            // loads new copies.
            foreach (var item in coinEffects)
            {
                Object.Destroy(item);
            }

            foreach (var item in diamondEffects)
            {
                Object.Destroy(item);
            }

            // Pairs with the Subscribe in OnOpen.
            GameEntry.Event.Unsubscribe(BurgerOutEvent.EventId, OnBurgerOut);
        }
    }
}
