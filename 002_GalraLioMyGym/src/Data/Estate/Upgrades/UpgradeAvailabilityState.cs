namespace GalraLio.MyGym.Data.Estate.Upgrades
{
    /// <summary>
    /// Whether the selected equipment can be upgraded now: the feature itself may be locked, and
    /// past that the next upgrade may wait for a level or the equipment may be fully upgraded.
    /// </summary>
    public enum UpgradeAvailabilityState
    {
        None,
        FeatureUnavailable,
        FeatureAvailable,
        EquipmentLocked,
        EquipmentAvailable,
        EquipmentFull,
    }
}
