namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// The animation categories of a character body, by name.
    /// </summary>
    public static class CharacterCategory
    {
        public const string IdlePassive = nameof(AnimationState.IdlePassive);
        public const string IdleComplete = nameof(AnimationState.IdleComplete);
        public const string Walking = nameof(AnimationState.Walking);
        public const string Equipment = nameof(AnimationState.Equipment);
        public const string Social = nameof(AnimationState.Social);
    }

    /// <summary>
    /// The animation categories of a character body; the order is the category index.
    /// </summary>
    public enum AnimationState
    {
        IdlePassive,
        IdleComplete,
        Walking,
        Equipment,
        Social
    }
}
