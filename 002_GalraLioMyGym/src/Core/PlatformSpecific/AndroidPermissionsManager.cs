// Stand-in for the Android runtime-permission service: there is no OS to ask here, so a permission
// is granted only when a test grants it, and a request answers each permission at once, granted or
// denied by that record.
using System;
using System.Collections.Generic;

namespace GalraLio.MyGym.Core.PlatformSpecific
{
    /// <summary>
    /// Receives the answer for each requested permission by name.
    /// </summary>
    public class AndroidPermissionCallback
    {
        private readonly Action<string> onGranted;
        private readonly Action<string> onDenied;

        public AndroidPermissionCallback(Action<string> onGranted, Action<string> onDenied)
        {
            this.onGranted = onGranted;
            this.onDenied = onDenied;
        }

        public void OnPermissionGranted(string permissionName) => onGranted?.Invoke(permissionName);
        public void OnPermissionDenied(string permissionName) => onDenied?.Invoke(permissionName);
    }

    public static class AndroidPermissionsManager
    {
        private static readonly HashSet<string> granted = new HashSet<string>();

        /// <summary>Test hook: the user grants (true) or withholds (false) the permission.</summary>
        public static void SetTestGranted(string permissionName, bool isGranted)
        {
            if (isGranted)
                granted.Add(permissionName);
            else
                granted.Remove(permissionName);
        }

        public static bool IsPermissionGranted(string permissionName) => granted.Contains(permissionName);

        public static void RequestPermission(string[] permissionNames, AndroidPermissionCallback callback)
        {
            foreach (var name in permissionNames)
            {
                if (IsPermissionGranted(name))
                    callback.OnPermissionGranted(name);
                else
                    callback.OnPermissionDenied(name);
            }
        }
    }
}
