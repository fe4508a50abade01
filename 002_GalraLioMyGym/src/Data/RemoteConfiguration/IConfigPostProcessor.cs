using System.Reflection;

namespace GalraLio.MyGym.Data.RemoteConfiguration
{
    /// <summary>
    /// Runs on a configured object once all its config members are filled.
    /// </summary>
    public interface IConfigPostProcessor
    {
        void Process(object container, PropertyInfo pi);
    }
}
