/*
 * A StrangeIoC signal whose dispatch carries one integer to its listeners.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.View.UI.HUD.Repair
{
    public class RepairStepSignal : Signal<int>
    {
        
    }
}
