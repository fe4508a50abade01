namespace GalraLio.Shared.Utils
{
    /// <summary>
    /// A value with the id of the item it came from (e.g. a floor sprite and its shop item id);
    /// Id is -1 when the value has no item.
    /// </summary>
    public struct Identifiable<T>
    {
        public readonly int Id;
        public readonly T Thing;

        public Identifiable(T thing) : this(-1, thing)
        {
        }

        public Identifiable(int id, T thing)
        {
            Id = id;
            Thing = thing;
        }
    }
}
