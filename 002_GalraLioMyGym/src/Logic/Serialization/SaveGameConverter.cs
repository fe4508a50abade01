/*
 * One object serves as the save-game converter provider and returns itself as both the exercise
 * and estate-type provider. Id lookups go to DataTables and return null for unknown ids. Each read
 * of DefaultEnumConverter creates a new StringEnumConverter, so enums are written as names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;

namespace GalraLio.MyGym.Logic.Serialization
{
	public class SaveGameConverter : ISaveGameConverterProvider, IExerciseProvider, IEstateTypeProvider
	{
		public IExerciseProvider ExerciseProvider
		{
			get { return this; }
		}

		public IEstateTypeProvider EstateTypeProvider
		{
			get { return this; }
		}

		public JsonConverter DefaultEnumConverter
		{
			get { return new StringEnumConverter(); }
		}

		public Exercise GetExercise(int id)
		{
	        Exercise result;
	        if (!DataTables.instance.exercises.TryGetValue(id, out result))
	            return null;
	        return result;
		}

		public EstateType GetEstateType(int id)
		{
	        EstateType result;
	        if (!DataTables.instance.estateTypes.TryGetValue(id, out result))
	            return null;
	        return result;
		}
	}
}
