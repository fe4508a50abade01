/*
 * Empty MonoBehaviour component with no fields or behavior of its own.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows.Friends
{
	public class FriendView : MonoBehaviour
	{
	}
}
