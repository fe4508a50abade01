using System;
using GalraLio.MyGym.Data.Person;
using UnityEngine;
using UnityEngine.AI;

namespace GalraLio.MyGym.View.Actors.Setup
{
	/// <summary>
	/// Which character prefab (and walking set-up) each kind of person gets; the first entry
	/// whose key matches wins.
	/// </summary>
	[CreateAssetMenu]
	public class CharactersSetupDataSet : ScriptableObject
	{
		public CharacterSetupData[] charactersSetupData = new CharacterSetupData[0];
	}

	[Serializable]
	public class CharacterSetupData
	{
		public CharacterTypeKey characterTypeKey = new CharacterTypeKey();
		public GameObject characterPrefab;
		public float quickInterpolationTime = 0.2f;
		public float quickInterpolationDistance = 0.5f;
		public float exerciseApproachTransitionTime = 0.3f;
		public int normalWalkAreaMask = NavMesh.AllAreas;
		public int transferAreaMask = NavMesh.AllAreas;
	}

	/// <summary>
	/// Matches a person by the name of its type (empty: any type) and by its appearance's view
	/// type (unless anyViewType).
	/// </summary>
	[Serializable]
	public class CharacterTypeKey
	{
		public string typeName;
		public bool anyViewType = true;
		public PersonAppearance.ViewType viewType;

		public bool MatchPerson(PersonAppearance appearance, string personTypeName)
		{
			return (string.IsNullOrEmpty(typeName) || typeName == personTypeName) &&
			       (anyViewType || (appearance != null && appearance.viewType == viewType));
		}
	}
}
