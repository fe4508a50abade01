/*
 * Per-reward delivery options: where the particle flight and the explosion effect appear, plus the
 * id of the persisted delayed copy. OptionalPosition instances come only from its static
 * factories, and each factory returns a fresh object.
 */
using UnityEngine;

namespace GalraLio.MyGym.Logic.Rewards {
	public class RewardOptions {
		public Reward Reward { get; set; }
		/// <summary>
		/// The defaults read the mouse when the options object is constructed, not when the reward
		/// is given.
		/// </summary>
		public OptionalPosition Particles { get; set; } = OptionalPosition.MouseScreenPosition;
		public OptionalPosition Explosion { get; set; } = OptionalPosition.MouseWorldPosition;
		public string DelayId { get; set; }

	}

	public class OptionalPosition {
		public static OptionalPosition Empty => new OptionalPosition();

		public static OptionalPosition MouseScreenPosition => 
			new OptionalPosition {
				Activated = true,
				Position = Input.mousePosition
			};

		public static OptionalPosition MouseWorldPosition {
			get {
				if (Camera.main == null)
					return new OptionalPosition {
						Activated = true,
						Position = Vector3.zero
					};
				
				var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				// Horizontal plane at height 0.5; if the ray misses it, the position stays at the
				// origin.
				var plane = new Plane(Vector3.up, Vector3.up * 0.5f);
				var position = Vector3.zero;
				if (plane.Raycast(ray, out var enter))
					position = ray.GetPoint(enter);

				return new OptionalPosition {
					Activated = true,
					Position = position
				};
			}
		}

		public static OptionalPosition AtPosition(Vector3 position) =>
			new OptionalPosition {
				Activated = true,
				Position = position
			};

		private OptionalPosition() { }
		public bool Activated { get; set; }
		public Vector3 Position { get; set; }
	}
}
