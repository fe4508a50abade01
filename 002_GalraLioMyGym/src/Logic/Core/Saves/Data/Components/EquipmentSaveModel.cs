/*
 * Save component that holds the list of equipment data under the JSON key equipmentData.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using GalraLio.MyGym.Data.Estate;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
	[SaveComponent ("Equipment")]
	public class EquipmentSaveModel : IComponentSave
	{
		[JsonProperty("equipmentData")]
		public List<EquipmentData> Equipments {
			get;
			set;
		}
	}
}
