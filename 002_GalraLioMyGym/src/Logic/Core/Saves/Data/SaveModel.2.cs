/*
 * Combines a serialization header with a list of save components. It derives summary metadata from
 * the profile component and the header timestamp.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;


namespace GalraLio.MyGym.Logic.Core.Saves.Data
{
	public class SaveModel
	{
		public SerializationHeader Header { get; }
		public List<IComponentSave> Components { get; private set; }

		/// <summary>
		/// This is true only when the stored version is greater than the running build's version.
		/// For example, header 5 against current 4 gives true, and 4 against 4 gives false.
		/// </summary>
		public bool CameFromNewBuild => Header.Version > GalraLio.MyGym.Data.Serialization.CurrentVersion;

		public SaveModel(SerializationHeader header, List<IComponentSave> components)
		{
			Header = header;
			Components = components;
		}

		public SaveMetaInfo Meta()
		{
			// First throws if the component list has no ProfileSaveModel. Meta therefore needs a
			// profile component to be present.
			var character = Components.OfType<ProfileSaveModel>().First();
			return new SaveMetaInfo
			{
				LastSave = Header.SaveTimestamp,
				Exp = character.data.experience,
				Level = character.data.level
			};
		}
	}
	public class SaveMetaInfo
	{
		public int Level { get; set; }
		public int Exp { get; set; }
		public DateTime LastSave { get; set; }
	}
	/// <summary>
	/// Private setters are still filled on deserialization because the properties carry
	/// JsonProperty.
	/// </summary>
	public class SerializationHeader
	{
		[JsonProperty ( "saveDate" )]
		public DateTime SaveTimestamp { get; private set; }

		[JsonProperty ("serializationVersion")]
		public int Version { get; private set; }

		/// <summary>
		/// A header built in code always stamps the running build's version. Only deserialized
		/// headers can carry another version.
		/// </summary>
		public SerializationHeader(DateTime saveTimestamp)
		{
			SaveTimestamp = saveTimestamp;
			Version = GalraLio.MyGym.Data.Serialization.CurrentVersion;
		}
	}
}
