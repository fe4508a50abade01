/*
 * Holds a person's movement options as a serializable, mutable object and exposes them read-only
 * through IMovementSettingsInfo. An instance can be built with defaults, from explicit values,
 * copied from another MovementSettings, or copied from any IMovementSettingsInfo.
 */
using System;
using GalraLio.MyGym.View.Actors.Settings;

namespace GalraLio.MyGym.Data.Person
{
	/// <summary>
	/// Options for person movement.
	/// </summary>
	[Serializable]
	public class MovementSettings : IMovementSettingsInfo, IFormattable
	{
        public MovementMode mode;
		public bool blendAnimations;
		public int priorityDelta;
        public int numRetries = -1;
        public float retryDelay = 1f;
        /// <summary>
        /// Change of the walker's jump (off-mesh link) priority; carried along, read by nothing yet.
        /// </summary>
        public int jumpDelta;

        /// <summary>
        /// These explicit implementations expose five values through the interface; jumpDelta is
        /// not among them.
        /// </summary>
        MovementMode IMovementSettingsInfo.mode => mode;
        bool IMovementSettingsInfo.blendAnimations => blendAnimations;
        int IMovementSettingsInfo.priorityDelta => priorityDelta;
        int IMovementSettingsInfo.numRetries => numRetries;
        float IMovementSettingsInfo.retryDelay => retryDelay;

        public MovementSettings() { }

		/// <summary>
		/// The optional parameter defaults match the field initializers, so passing only mode gives
		/// the same values as the parameterless constructor apart from mode.
		/// </summary>
		public MovementSettings(MovementMode mode, bool blendAnimations = false, int priorityDelta = 0, int numRetries = -1, float retryDelay = 1f, int jumpDelta = 0)
		{
            this.jumpDelta = jumpDelta;
            this.mode = mode;
            this.blendAnimations = blendAnimations;
			this.priorityDelta = priorityDelta;
            this.numRetries = numRetries;
            this.retryDelay = retryDelay;
        }

		public MovementSettings(MovementSettings other)
		{
            mode = other.mode;
            blendAnimations = other.blendAnimations;
			priorityDelta = other.priorityDelta;
            numRetries = other.numRetries;
            retryDelay = other.retryDelay;
            jumpDelta = other.jumpDelta;
        }

		/// <summary>
		/// The interface carries no jumpDelta, so a copy made from it keeps jumpDelta at 0, unlike
		/// the MovementSettings copy constructor.
		/// </summary>
		public MovementSettings(IMovementSettingsInfo info)
		{
            mode = info.mode;
            blendAnimations = info.blendAnimations;
            priorityDelta = info.priorityDelta;
            numRetries = info.numRetries;
            retryDelay = info.retryDelay;
        }

		/// <summary>
		/// Returns a new instance on every access, so a caller can change it without affecting
		/// anyone else's Default.
		/// </summary>
		public static MovementSettings Default => new MovementSettings();

		/// <summary>
		/// format and formatProvider are ignored, and jumpDelta is not included in the string.
		/// </summary>
		string IFormattable.ToString(string format, IFormatProvider formatProvider)
		{
			return $"Mode: {mode}, blend animations: {blendAnimations}, " +
			       $"priorityDelta: {priorityDelta}, numRetries: {numRetries}, retryDelay: {retryDelay}";
		}
	}
}
