/*
 * A separate CharacterActor subtype with no added members, so one GameObject holds one.
 */
using UnityEngine;

using GalraLio.MyGym.View.NavigationHelpers;

namespace GalraLio.MyGym.View.Actors
{
	/// <summary>
	/// The editor blocks removing the required NavigationController while this component remains.
	/// </summary>
	[RequireComponent(typeof(NavigationController))]
	[AddComponentMenu("Kingdom/View/Actors/Character Trainer Actor")]
	[DisallowMultipleComponent]
	public class CharacterTrainerActor : CharacterActor
	{

	}
}
