/*
 * Signal the Selector dispatches with a selectable and whether it became selected.
 */
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.CoreInteraction{
    public class SelectableSelectionChanged : global::strange.extensions.signal.impl.Signal<ISelectable,bool>
    {
        
    }
}
