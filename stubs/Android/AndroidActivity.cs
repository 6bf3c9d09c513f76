// Stand-in for the game's Android activity (not the Java side: no ads, billing, analytics or push services): each call prints one line; reward videos and purchases answer by SendMessage to "SDKManager" on a later frame.
using System;
using System.Linq;
using UnityEngine;

namespace Android
{
    public class AndroidActivity : AndroidJavaObject
    {
        /// <summary>Billing pays when true (set only by a test's own call); by default every purchase fails unpaid.</summary>
        public static bool PayForPurchases;

        internal static readonly AndroidActivity Current = new AndroidActivity();
        static int s_Orders;

        AndroidActivity() : base("com.unity3d.player.UnityPlayerActivity") { }

        public override void Call(string methodName, params object[] args)
        {
            args = args ?? new object[0];
            string said = string.Join(" ", args.Select(a => a?.ToString()).Where(a => !string.IsNullOrEmpty(a)));
            switch (methodName)
            {
                case "ShowRewardVideo":
                    Console.WriteLine("[android] ShowRewardVideo: the video plays to its end");
                    Answer("OnRewardVideoCompleted", string.Empty);
                    break;
                case "BuyProduct":
                    string productId = (string)args[0];
                    Console.WriteLine("[android] BuyProduct " + productId + (PayForPurchases ? ": paid" : ": not paid"));
                    if (PayForPurchases) Answer("OnProductBought", PurchaseJson(productId));
                    else Answer("OnBoughtFailed", "Purchase failed");
                    break;
                default:   // SendCustomEvent, GotPlayerLevel, SetupFreePushTask, OnSDKManagerCreated, SetLocalizedPushMessageText, SubmitScore, ConsumePurchase, ShowInterstitialAD
                    Console.WriteLine("[android] " + methodName + (said.Length > 0 ? " " + said : ""));
                    break;
            }
        }

        /// <summary>The activity's answer: UnityPlayer.UnitySendMessage("SDKManager", method, arg), delivered on the next frame.</summary>
        static void Answer(string method, string arg) => Host.NextFrame(() =>
        {
            var go = GameObject.Find("SDKManager");
            if (go != null) go.SendMessage(method, arg);
            else Console.WriteLine("[android] no active GameObject \"SDKManager\" to receive " + method);
        });

        static string PurchaseJson(string productId)
        {
            int n = ++s_Orders;
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            return "{\"orderId\":\"STAND-IN." + n + "\",\"packageName\":\"stand.in.activity\",\"productId\":\"" + productId
                + "\",\"purchaseTime\":" + now + ",\"purchaseState\":0,\"developerPayload\":\"\",\"purchaseToken\":\"stand-in-token-" + n + "\"}";
        }
    }
}
