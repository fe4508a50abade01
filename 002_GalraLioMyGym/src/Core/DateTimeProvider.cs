/*
 * Unity component whose DateTime property returns a new RealDateTime on each read.
 */
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Core.Strange.Entities;
using UnityEngine;

namespace GalraLio.MyGym.Core
{
	public class DateTimeProvider : MonoBehaviour
	{
		public IDateTime DateTime => new RealDateTime();
	}
}
