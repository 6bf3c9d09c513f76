/*
 * Holds the fields of one purchase record: order and product IDs, package name, time, state,
 * payload and token.
 */
namespace SynoMex
{
    public class PurchaseData
    {
        public string orderId;
        public string packageName;
        public string productId;
        public long purchaseTime;
        public int purchaseState;
        public string developerPayload;
        public string purchaseToken;
    }
}
