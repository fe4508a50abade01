/*
 * Spins the object about its local z axis at a fixed rate every frame.
 */
using JetBrains.Annotations;
using UnityEngine;


namespace GalraLio.MyGym.View
{
	public class Rotator : MonoBehaviour
	{
		[SerializeField, EditorAssigned]
		protected float rotationsPerMinute = 20f;
		
		[SerializeField, EditorAssigned]
		protected bool clockwise = false;
		
		[UsedImplicitly]
		public void Update()
		{
			// One rpm is 6° per second, so 20 rpm turns 120° a second. The clockwise flag flips
			// the sign.
			transform.Rotate(Vector3.forward, 6 * rotationsPerMinute * Time.deltaTime * (clockwise ? -1 : 1));
		}
	}
}
