// Stand-in for Fabric Crashlytics (Fabric.Crashlytics): every call is accepted and dropped.
namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void Log(string message) { }
        public static void SetKeyValue(string key, string value) { }
        public static void SetUserIdentifier(string identifier) { }
    }
}
