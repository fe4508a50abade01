namespace GalraLio.MyGym.View.UI.WindowTypes
{
    public static class WindowTypeIsExtension
    {
        /// <summary>The counterpart of IsNot: whether the window type is TWinType or derives from it.</summary>
        public static bool Is<TWinType>(this WindowType me)
            where TWinType : WindowType
        {
            return me is TWinType;
        }
    }
}
