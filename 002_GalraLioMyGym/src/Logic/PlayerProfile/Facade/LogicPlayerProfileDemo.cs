/*
 * Instantiable profile keeping every base member, including the no-op virtual methods.
 */
namespace GalraLio.MyGym.Logic.PlayerProfile.Facade {
	public class LogicPlayerProfileDemo : LogicPlayerProfileBase {
	}
}
