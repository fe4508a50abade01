using strange.extensions.command.impl;
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange
{
    /// <summary>
    /// A command that dispatches the bound signal TSignal, so a command sequence can end by
    /// raising another signal (e.g. To&lt;SignalWrapper&lt;RestoreMyGym&gt;&gt;()).
    /// </summary>
    public class SignalWrapper<TSignal> : Command where TSignal : Signal
    {
        [Inject]
        public TSignal Signal { get; set; }

        public override void Execute()
        {
            Signal.Dispatch();
        }
    }
}
