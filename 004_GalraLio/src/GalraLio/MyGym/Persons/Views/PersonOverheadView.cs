/*
 * Empty component class that declares no fields or methods.
 */
using UnityEngine;


namespace GalraLio.MyGym.Persons.Views
{
	public class PersonOverheadView : MonoBehaviour
	{
	}
}
