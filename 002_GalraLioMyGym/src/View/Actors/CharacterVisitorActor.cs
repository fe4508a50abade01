/*
 * Adds no members, so its behaviour all comes from the inherited CharacterActor class.
 */
using UnityEngine;

using GalraLio.MyGym.View.NavigationHelpers;

namespace GalraLio.MyGym.View.Actors
{
	/// <summary>
	/// The editor refuses a second copy of this component on the same GameObject.
	/// </summary>
	[RequireComponent(typeof(NavigationController))]
	[AddComponentMenu("Kingdom/View/Actors/Character Visitor Actor")]
	[DisallowMultipleComponent]
	public class CharacterVisitorActor : CharacterActor
	{

	}
}
