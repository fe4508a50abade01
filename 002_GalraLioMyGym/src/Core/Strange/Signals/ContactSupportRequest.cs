/*
 * Strange signal that delivers a SupportRequest value to every listener. It adds no behaviour.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class ContactSupportRequest : Signal<SupportRequest>
    {
    }
}
