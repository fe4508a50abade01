using System;
using GalraLio.MyGym.Data.RemoteConfiguration;

namespace GalraLio.MyGym.Core.Custom.impl
{
    /// <summary>
    /// Applies a config value from Primary; when Primary has none or applying it throws, the value
    /// from Secondary (the local copy) is applied instead.
    /// </summary>
    public class BackedUpConfigApplier
    {
        public IConfigProvider Primary { get; set; }

        public IConfigProvider Secondary { get; set; }

        public bool Apply(string key, Action<string> apply)
        {
            foreach (var provider in new[] { Primary, Secondary })
            {
                if (provider == null || !provider.TryGetValue(key, out var value) || string.IsNullOrEmpty(value))
                {
                    continue;
                }

                try
                {
                    apply(value);
                    return true;
                }
                catch (Exception e)
                {
                    Debug.LogError($"Config '{key}' could not be applied: {e}");
                }
            }

            Debug.LogWarning($"No config value applied for key '{key}'.");
            return false;
        }
    }
}
