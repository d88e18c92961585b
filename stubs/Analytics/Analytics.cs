// Stand-in for Unity Analytics' UnityEngine.Analytics: there is no analytics service here, so events are accepted and dropped.
namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static AnalyticsResult SendEvent(string customEventName, object parameters, int ver = 1,
            string prefix = "")
        {
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency,
            string receiptPurchaseData, string signature)
        {
            return AnalyticsResult.Ok;
        }
    }

    public enum AnalyticsResult
    {
        Ok
    }
}
