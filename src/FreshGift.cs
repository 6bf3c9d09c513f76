/*
 * Offers one of two gift products, chosen by whether the no-ad flag is already set, and shows its
 * price and diamond amount. OnOpen subscribes to the global purchase event and OnClose
 * unsubscribes, so OnBoughtEvent handles results only while the form is open. A successful
 * purchase of either gift sets persistent flags, sends analytics events through the SDK manager,
 * fires a GiftBoughtEvent and closes the form; a failed purchase opens a tip form with the event
 * data. Closing waits for the shadow-out tween to complete.
 */
using DG.Tweening;
using GameFramework.Event;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace SynoMex
{
    public class FreshGift : UGuiForm
    {
        [SerializeField]
        private Button CloseButton;
        [SerializeField]
        private Button BuyButton;
        [SerializeField]
        private Image PlusStaticImage;
        [SerializeField]
        private Image NoAdStaticImage;
        [SerializeField]
        private Text NPGiftDiamondText;

        HBSDKManager manager;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            var shadowIn = GetComponents<DOTweenAnimation>().FirstOrDefault(p => p.id == "Shadow_In");
            shadowIn.DOPlayById("Shadow_In");
            // Looked up on each opening and used both to start purchases and to send analytics.
            manager = Global.SDKManager.GetComponent<HBSDKManager>();
            this.CloseButton.onClick.RemoveAllListeners();
            this.CloseButton.onClick.AddListener(() =>
            {
                AnimateClose();
            });

            // With the no-ad flag set, the plus and no-ad images are hidden and the freshgift.2
            // product with parameter row 26 is used; otherwise the freshgift.1 product with row
            // 25. The price gets a dollar sign and two decimals, so 1.5 shows as $1.50.
            if (GameEntry.PersistentData.NoAdFlag())
            {
                PlusStaticImage.gameObject.SetActive(false);
                NoAdStaticImage.gameObject.SetActive(false);
                var param = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(26);
                var iap = GameEntry.DataTable.GetDataTable<DRIAP>().GetDataRow(p => p.ProductId == "burger.tapper.freshgift.2");
                BuyButton.GetComponentInChildren<Text>().text = $"${iap.Price:F2}";
                NPGiftDiamondText.text = param.Value;
            }
            else
            {
                var iap = GameEntry.DataTable.GetDataTable<DRIAP>().GetDataRow(p => p.ProductId == "burger.tapper.freshgift.1");
                BuyButton.GetComponentInChildren<Text>().text = $"${iap.Price:F2}";
                var param = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(25);
                NPGiftDiamondText.text = param.Value;
            }

            // Paired with the Unsubscribe in OnClose; without that pairing each reopening would
            // add another handler and one purchase would be handled several times.
            GameEntry.Event.Subscribe(ProductBoughtArgs.EventId, OnBoughtEvent);
            BuyButton.onClick.RemoveAllListeners();
            BuyButton.onClick.AddListener(() =>
            {
                // Read again at click time, so the product bought follows the flag's current
                // value, not the value used when the price was shown.
                var flag = GameEntry.PersistentData.NoAdFlag();
                if (flag)
                {
                    manager.BuyProduct("burger.tapper.freshgift.2");
                    //StatisticsEvent
                    this.manager.IAPTry.goods = "newDiamondGift";
                    this.manager.SendEvent(SDKStatisticsEventType.IAPTry);
                }
                else
                {
                    manager.BuyProduct("burger.tapper.freshgift.1");
                    //StatisticsEvent
                    this.manager.IAPTry.goods = "newGift";
                    this.manager.SendEvent(SDKStatisticsEventType.IAPTry);
                }
            });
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

        private void OnBoughtEvent(object sender, GameEventArgs e)
        {
            // The event is global, so results for other products also arrive here and the switch
            // ignores them, while a failure opens the tip form whatever the product.
            var args = (ProductBoughtArgs)e;
            if (args.Success)
            {
                // EventData carries JSON that is parsed into PurchaseData to get the product id.
                PurchaseData purchaseData = JsonUtility.FromJson<PurchaseData>(args.EventData);
                string productId = purchaseData.productId;
                switch (productId)
                {
                    case "burger.tapper.freshgift.1":
                    case "burger.tapper.freshgift.2":
                        {
                            GiftBoughtEvent giftBoughtE = GameFramework.ReferencePool.Acquire<GiftBoughtEvent>();
                            if (productId == "burger.tapper.freshgift.1")
                            {
                                manager.IAPSuccess.goods = "newGift";
                                // Only the freshgift.1 purchase sets the no-ad flag; both gifts
                                // set the new-player gift flag below, and OnlyDiamond tells
                                // listeners which gift was bought.
                                GameEntry.PersistentData.SetNoAdFlag(true);
                                giftBoughtE.OnlyDiamond = false;
                            }
                            else
                            {
                                manager.IAPSuccess.goods = "newDiamondGift";
                                giftBoughtE.OnlyDiamond = true;
                            }
                            GameEntry.PersistentData.SetNewPlayerGiftFlag(true);
                            manager.SendEvent(SDKStatisticsEventType.IAPSuccess);
                            manager.NewGift.method = "login";
                            manager.SendEvent(SDKStatisticsEventType.NewGift);
                            GameEntry.Event.Fire(this, giftBoughtE);
                            AnimateClose();
                        }
                        break;
                }
            }
            else
            {
                GameEntry.UI.OpenUIForm(UIFormId.TipMessageForm, args.EventData);
            }
        }

        private void AnimateClose()
        {
            // Close is tied to Shadow_Out completing, but only Frame_Out is played here;
            // OnComplete replaces any callback set earlier on that tween.
            var frameOut = GetComponentsInChildren<DOTweenAnimation>().FirstOrDefault(p => p.id == "Frame_Out");
            var shadowOut = GetComponentsInChildren<DOTweenAnimation>().FirstOrDefault(p => p.id == "Shadow_Out");


            shadowOut.tween.OnComplete(() =>
            {
                Close();
            });

            frameOut.DOPlayById("Frame_Out");
        }
        protected override void OnClose(object userData)
        {
            base.OnClose(userData);
            // Without a true argument only active children are found, so tweens on inactive
            // objects are not rewound.
            DOTweenAnimation[] animations = GetComponentsInChildren<DOTweenAnimation>();
            foreach (var animation in animations)
            {
                animation.DORewind();
            }
            GameEntry.Event.Unsubscribe(ProductBoughtArgs.EventId, OnBoughtEvent);
        }
    }
}
