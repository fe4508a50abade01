using GalraLio.MyGym.Modules.Career.Persons;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.Career.Views.UI.Windows
{
    /// <summary>
    /// One careerist's details, opened from the careerist card and by PlayMaker as
    /// PlayMakerWindowType.CareeristWindow.
    /// </summary>
    public class CareeristWindowType : WindowType
    {
    }

    public class CareeristWindowOptions : IWindowOptions
    {
        public Careerist Careerist { get; set; }
    }
}
