/*
 * Checks and requests Android runtime permissions through AndroidPermissionsManager.
 * GetPermissionsState builds a list of names with their current grant state.
 * RequestPermissionsAsync asks only for the permissions not yet granted, and updates that same
 * list from the grant and deny callbacks. It polls until every pending permission has been
 * answered, then returns the list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GalraLio.MyGym.Core.PlatformSpecific
{
    public static class AndroidPermissionsRequester
    {
        public class PermissionInfo
        {
            public string name;
            public bool granted;
        }

        public static List<PermissionInfo> GetPermissionsState(string[] neededPermissions)
        {
            return neededPermissions
                .Select(n => new PermissionInfo { name = n, granted = AndroidPermissionsManager.IsPermissionGranted(n) })
                .ToList();
        }

        public static async Task<List<PermissionInfo>> RequestPermissionsAsync(List<PermissionInfo> permissions, int checkDelayPauseMs = 100)
        {
            // The lambdas below share this counter. Each answer for a listed name lowers it by
            // one.
            var pendingPermissionsCount = permissions.Count(pi => !pi.granted);
            if (pendingPermissionsCount > 0)
            {
                var callback = new AndroidPermissionCallback(
                name =>
                {
                    // Callbacks for names that are not in the list are ignored and do not change
                    // the counter.
                    var pi = permissions.FirstOrDefault(p => p.name == name);
                    if (pi != null)
                    {
                        pi.granted = true;
                        --pendingPermissionsCount;
                    }
                },
                name =>
                {
                    var pi = permissions.FirstOrDefault(p => p.name == name);
                    if (pi != null)
                    {
                        pi.granted = false;
                        --pendingPermissionsCount;
                    }
                });

                // Only the permissions not yet granted are requested. Already-granted entries keep
                // their true value.
                AndroidPermissionsManager.RequestPermission(
                    permissions
                        .Where(pi => !pi.granted)
                        .Select(pi => pi.name)
                        .ToArray(),
                    callback);

                // The method waits checkDelayPauseMs between checks, 100 ms by default. It does
                // not return until every request has been granted or denied.
                while (pendingPermissionsCount > 0)
                {
                    await Task.Delay(checkDelayPauseMs);
                }
            }

            // The list passed in is returned, changed in place, not a copy.
            return permissions;
        }
    }
}
