namespace GalraLio.MyGym.Data.Room
{
    public enum RoomType
    {
        // The first member is the default: equipment is created and previewed with default(RoomType) and
        // shown in the room of that name, the Club.
        Club,
        // The gym's own room goes by these names too.
        Gym = Club,
        Gym1 = Club,
        GYM = Club,
        Unknown,
        None,
        UNDEFINED,
        Default,
        AnyRoom,
        Reception,
        Exercise,
        EquipmentRoom,
        FitnessRoom,
        Training,
        Style,
        Sport,
        SportClub,
        Bench,
        Pool,
        JuiceBar,
        JuiceCafe,
        ChewingGumRoom,
        PasserbyRoom,
        City
    }
}
