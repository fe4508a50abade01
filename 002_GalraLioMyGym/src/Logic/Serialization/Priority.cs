namespace GalraLio.MyGym.Logic.Serialization
{
    /// <summary>
    /// Order of persistents (LoadPriority), addon installers, persona spawners and tutorial
    /// sequences: every user sorts by descending value, so a higher value comes first. The two
    /// naming styles share values (DEFAULT is Simple, HIGH is High, VERY_HIGH is HigestPriority),
    /// and raw values in between are allowed (the career installer uses 100, after the persons
    /// installer it depends on). P0 comes before everything.
    /// </summary>
    public enum Priority
    {
        Low = -100,
        Simple = 0,
        DEFAULT = Simple,
        High = 50,
        HIGH = High,
        HigestPriority = 1000,
        VERY_HIGH = HigestPriority,
        P0 = int.MaxValue,
    }
}
