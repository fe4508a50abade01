/*
 * Contract returning an integer energy cost for equipment through two separate lookups.
 */
using GalraLio.MyGym.Logic.Estate;

namespace GalraLio.MyGym.Modules.Career.Config{

    public interface IExerciseEnergyCostGetter {
        int GetEnergyCostOf(Equipment equipment);
        int GetEnergyCostOfSingle(Equipment equipment);
    }
}
