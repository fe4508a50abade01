/*
 * A Unity component that adds nothing to CharacterActor; it exists as its own type.
 */
using UnityEngine;

using GalraLio.MyGym.View.NavigationHelpers;

namespace GalraLio.MyGym.View.Actors
{
	/// <summary>
	/// Adding this component makes Unity also attach a NavigationController to the GameObject.
	/// </summary>
	[RequireComponent(typeof(NavigationController))]
	[AddComponentMenu("Kingdom/View/Actors/Character Passerby Actor")]
	[DisallowMultipleComponent]
	public class CharacterPasserbyActor : CharacterActor
	{
	
	}
}
