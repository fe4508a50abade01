/*
 * Contract whose only member reports whether career is currently available.
 */
namespace GalraLio.MyGym.Modules.Career{

    public interface ICareerCenter {
        bool IsCareerAvailable { get; }

    }
}
