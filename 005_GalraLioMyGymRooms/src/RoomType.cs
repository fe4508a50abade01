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
        // The style bar reads the gym's style under this name.
        Pool = Club,
        // A person or transit with no room named goes to the default room, the Club.
        Unknown = Club,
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
        SportClub,
        // The sport club's equipment and sportsmen are looked up under these names too.
        Sport = SportClub,
        Bench = SportClub,
        // The sport agency takes the sportsmen to sell from, and follows the size of, the sport club under this name.
        GYM = SportClub,
        JuiceBar,
        JuiceCafe,
        ChewingGumRoom,
        PasserbyRoom,
        City
    }
}
