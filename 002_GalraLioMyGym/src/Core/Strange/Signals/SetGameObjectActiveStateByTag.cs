/*
 * Strange signal carrying a SetGameObjectActiveStateByTagRequest, which holds the tag and target
 * active state.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Commands.Technical;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class SetGameObjectActiveStateByTag : Signal<SetGameObjectActiveStateByTagRequest>
    {
    }
}
