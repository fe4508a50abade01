using Newtonsoft.Json;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;

namespace GalraLio.MyGym.Logic.Serialization
{
    /// <summary>
    /// The save serializer's context object: what the save's JSON converters look things up in.
    /// </summary>
    public interface ISaveGameConverterProvider
    {
        IExerciseProvider ExerciseProvider { get; }
        IEstateTypeProvider EstateTypeProvider { get; }
        JsonConverter DefaultEnumConverter { get; }
    }

    /// <summary>
    /// An exercise by its id in the data tables, or null.
    /// </summary>
    public interface IExerciseProvider
    {
        Exercise GetExercise(int id);
    }

    /// <summary>
    /// An estate type by its id in the data tables, or null.
    /// </summary>
    public interface IEstateTypeProvider
    {
        EstateType GetEstateType(int id);
    }
}
