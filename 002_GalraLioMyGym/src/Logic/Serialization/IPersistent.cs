using System;

namespace GalraLio.MyGym.Logic.Serialization
{
    /// <summary>
    /// A logic part whose state goes into the save, with the load hooks the saver calls on it.
    /// Parts with a higher LoadPriority are handled first (LogicGuard sorts them that way).
    /// </summary>
    public interface IPersistent
    {
        Priority LoadPriority { get; }

        void OnPreLoad();

        void OnLoaded(bool success);

        void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC);

        void OnLoadSkipped();

        void InitDefaultData();
    }

    /// <summary>
    /// The typed half of IPersistent: Serialize gives the part's save model, Deserialize restores
    /// the part from it and tells whether that succeeded.
    /// </summary>
    public interface IPersistent<T> : IPersistent
    {
        T Serialize();

        bool Deserialize(T obj);
    }
}
