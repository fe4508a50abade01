namespace GalraLio.MyGym.Data.Room
{
    public enum RoomType
    {
        // The first member is the default: equipment is created and previewed with default(RoomType) and
        // shown in the room of that name, the Club.
        Club,
        Unknown,
        None,
        UNDEFINED,
        Default,
        AnyRoom,
        Gym,
        Gym1,
        GYM,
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
