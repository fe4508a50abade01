using System;

namespace GalraLio.MyGym.Core.Network
{
    /// <summary>
    /// Shows the device and cloud saves side by side; the first action picks the cloud save, the
    /// second the device one.
    /// </summary>
    public interface IConflictView
    {
        void Show(ConflictViewData data, Action onUseCloud, Action onUseDevice);

        void ShowSocialConflict(ConflictViewData data, Action onUseCloud, Action onUseDevice);
    }

    public class ConflictViewData
    {
        public int DeviceLevel { get; set; }
        public string DeviceExp { get; set; }
        public float DeviceExpRatio { get; set; }
        public TimeSpan DeviceDateAgo { get; set; }

        public int CloudLevel { get; set; }
        public string CloudExp { get; set; }
        public float CloudExpRatio { get; set; }
        public TimeSpan CloudDateAgo { get; set; }
    }
}
