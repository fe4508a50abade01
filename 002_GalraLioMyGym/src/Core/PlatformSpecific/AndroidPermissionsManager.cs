// Stand-in for the Android runtime-permission service: there is no OS to ask here, so no permission
// is granted, and a request answers each permission at once as denied.
using System;

namespace GalraLio.MyGym.Core.PlatformSpecific
{
    /// <summary>
    /// Receives the answer for each requested permission by name.
    /// </summary>
    public class AndroidPermissionCallback
    {
        private readonly Action<string> onDenied;

        public AndroidPermissionCallback(Action<string> onGranted, Action<string> onDenied)
        {
            this.onDenied = onDenied;
        }

        public void OnPermissionDenied(string permissionName) => onDenied?.Invoke(permissionName);
    }

    public static class AndroidPermissionsManager
    {
        public static bool IsPermissionGranted(string permissionName) => false;

        public static void RequestPermission(string[] permissionNames, AndroidPermissionCallback callback)
        {
            foreach (var name in permissionNames)
                callback.OnPermissionDenied(name);
        }
    }
}
