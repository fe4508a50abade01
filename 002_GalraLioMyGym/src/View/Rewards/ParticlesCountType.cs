namespace GalraLio.MyGym.View.Rewards
{
    /// <summary>
    /// How a reward amount turns into the number of flying particles (see OptionsItem.Apply).
    /// </summary>
    public enum ParticlesCountType
    {
        OneToOne,
        Logarithmic,
        Pow,
        DivideByTwo,
        ConstantTen,
    }
}
