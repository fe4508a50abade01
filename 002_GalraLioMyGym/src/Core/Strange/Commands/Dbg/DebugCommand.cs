using System.Diagnostics;
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands.Dbg
{
    public abstract class DebugCommand : Command
    {
        public sealed override void Execute()
        {
#if DBG
            DebugAction();
#endif
        }


        [Conditional("DEBUG")]
        protected abstract void DebugAction();
    }
}
