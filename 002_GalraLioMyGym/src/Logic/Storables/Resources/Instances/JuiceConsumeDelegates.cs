namespace GalraLio.MyGym.Logic.Storables.Resources.Instances
{
    /// <summary>
    /// A juicer started drinking a juice of this type at this piece of equipment.
    /// </summary>
    public delegate void OnJuiceConsumeStarted(int personId, int equipmentId, StorableType juiceType);

    /// <summary>
    /// A juicer finished drinking at this piece of equipment.
    /// </summary>
    public delegate void OnJuiceConsumeEnded(int personId, int equipmentId);
}
