/*
 * Base startup command whose Execute has an empty body; PrepareGameLogicCommand derives from it.
 */
using Newtonsoft.Json.Linq;
using GalraLio.MyGym.Logic.Core.Saves.Data;

namespace GalraLio.MyGym.Core.Strange.Commands
{
    public class PrepareBaseLogicCommand : strange.extensions.command.impl.Command
    {
        
        public override void Execute()
        {
            
        }
    }
}
