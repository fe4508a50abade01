// Stand-in for the AppsFlyer attribution SDK (class AppsFlyer, global namespace): every call is accepted
// and dropped.
using System.Collections.Generic;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key) { }
    public static void setAppID(string appId) { }
    public static void setGCMProjectNumber(string projectNumber) { }
    public static void init(string devKey, string callbackObject) { }
    public static void setCustomerUserID(string id) { }
    public static void setCurrencyCode(string currencyCode) { }
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) { }
}
