/*
 * Contract returning the CareerEquipConfig for an exercise through two separate lookups.
 */
namespace GalraLio.MyGym.Modules.Career.Config{

    public interface ICareerEquipConfigGetter {
        CareerEquipConfig GetEquipConfigFor(Data.Exercise exercise);
        CareerEquipConfig GetEquipConfigForSingle(Data.Exercise exercise);
    }
}
