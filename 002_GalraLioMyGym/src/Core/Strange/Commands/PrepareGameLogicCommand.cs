/*
 * Runs the base preparation step and then calls Prepare on the injected in-app purchases
 * processor.
 */
using GalraLio.MyGym.Logic.Shop.Facade;

namespace GalraLio.MyGym.Core.Strange.Commands
{
    public class PrepareGameLogicCommand : PrepareBaseLogicCommand
    {
        [Inject]
        public InAppPurchasesProcessor InAppPurchasesProcessor
        {
            get;
            set;
        }

        public override void Execute()
        {
            // The base call comes first so that any preparation added to PrepareBaseLogicCommand
            // runs before the purchase processor is prepared.
            base.Execute();

            InAppPurchasesProcessor.Prepare();
        }
    }
}
