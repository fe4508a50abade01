namespace GalraLio.MyGym.Logic.Serialization
{
    /// <summary>
    /// A logic part that saves through several persistent parts of its own; LogicGuard registers
    /// each of them.
    /// </summary>
    public interface IPersistentMulti
    {
        IPersistent[] Persistents { get; }
    }
}
