/*
 * Shows a short popup that is either a localized tip or a resource gain. For a string, userData is
 * used as a localization key. For an ObjectPair, First must be a bool saying coin or diamond and
 * Second holds the amount, shown as "+amount" beside the matching icon. Every opening plays the
 * "Tips_In" tween if one exists, and closing rewinds all tweens so the next opening starts from
 * the beginning.
 */
using UnityEngine;
using GameFramework.Event;
using GameFramework.Resource;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;
using System;
using System.Numerics;

namespace SynoMex
{
    public class TipMessageForm : UGuiForm
    {
        public Text TextTip;
        public Text TextResource;
        public Image ImgDiamond;
        public Image ImgCoin;
        
        public TipMessageForm()
        {    
        }

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // A null or empty string leaves TextTip's earlier text in place but still shows it. A
            // userData of any other type changes neither text and only plays the animation.
            if (userData is string)
            {
                var str = userData as string;
                if (!string.IsNullOrEmpty(str))
                {
                    TextTip.text = LocalizeFormatHelper.GetLocalizedString(str);
                }
                TextTip.gameObject.SetActive(true);
                TextResource.gameObject.SetActive(false);
            }
            else if (userData is ObjectPair)
            {
                var pair = (ObjectPair) userData;
                var isCoin = (bool) pair.First;

                if (isCoin)
                {
                    // Coins must arrive as a boxed BigInteger and diamonds as a boxed int;
                    // unboxing to any other type throws InvalidCastException.
                    var val = (BigInteger) pair.Second;
                    ImgCoin.gameObject.SetActive(true);
                    ImgDiamond.gameObject.SetActive(false);
                    TextResource.text = "+" + val.CustomString();
                }
                else
                {
                    var val = (int) pair.Second;
                    ImgCoin.gameObject.SetActive(false);
                    ImgDiamond.gameObject.SetActive(true);
                    // A diamond amount of 25 shows "+25"; coin amounts are formatted by
                    // CustomString instead.
                    TextResource.text = string.Format("+{0}", val);
                }

                TextTip.gameObject.SetActive(false);
                TextResource.gameObject.SetActive(true);
            }

            StartAnimation();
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
            
            var anims = GetComponentsInChildren<DG.Tweening.DOTweenAnimation>();
            foreach (var an in anims)
            {
                an.DORewind();
            }
        }

        protected void StartAnimation()
        {
            var anims = GetComponentsInChildren<DG.Tweening.DOTweenAnimation>();
            // FirstOrDefault gives null when no child tween has this id, and Unity's
            // object-to-bool conversion then skips the play.
            var anim = anims.FirstOrDefault(p => { return p.id.Equals("Tips_In"); });
            if (anim)
            {
                anim.DOPlayById("Tips_In");
            }
        }
    }
}
