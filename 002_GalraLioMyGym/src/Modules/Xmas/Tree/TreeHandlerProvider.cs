/*
 * Abstract source of the current TreeHandler, holding the injected timeline, Xmas config and logic
 * that subclasses consult.
 */
using GalraLio.MyGym.Modules.Xmas.Logic;

namespace GalraLio.MyGym.Modules.Xmas.Tree
{
    public abstract class TreeHandlerProvider
    {
        [Inject]
        public XmasTimeline Timeline { get; set; }

        [Inject]
        public XmasConfig XmasConfig { get; set; }

        [Inject]
        public IXmasLogic XmasLogic { get; set; }

        public abstract TreeHandler GetHandler();
    }
}
