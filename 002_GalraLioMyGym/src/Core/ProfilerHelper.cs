/*
 * Unity component that defines an empty protected Awake method.
 */
using UnityEngine;
using UnityEngine.Profiling;

namespace GalraLio.MyGym.Core
{
	public class ProfilerHelper : MonoBehaviour
	{
		protected void Awake()
		{
		}
	}
}
