namespace GalraLio.MyGym.Data
{
    /// <summary>
    /// The four stats an exercise trains. The first four values are the stat types; the career
    /// names are other names for the same stats.
    /// </summary>
    public enum ExerciseType
    {
        Arms,
        Legs,
        Torso,
        Cardio,

        Power = Arms,
        Abs = Torso,
        Endurance = Cardio,
    }
}
