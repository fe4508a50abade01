/*
 * Records every LogicComponent announced through LogicComponentStartedSignal, forwards game start
 * to them in start order, and exposes their IPersistent parts as Persistents. Init must run first,
 * since components that start before the listener is added are not recorded.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Serialization;

namespace GalraLio.MyGym.Logics{
    public class LogicGuard : IPersistentsProvider
    {
        public List<IPersistent> Persistents { get; private set; } = new List<IPersistent>();
        
        private List<LogicComponent> logics = new List<LogicComponent>();
        
        [Inject]
        public LogicComponentStartedSignal LogicComponentStartedSignal { get; set; }
        
        public void Init()
        {
            LogicComponentStartedSignal.AddListener(OnLogicComponentStarted);
        }
        
        private void OnLogicComponentStarted(LogicComponent logic)
        {
            logics.Add(logic);
            // Multi providers are checked first, so a component that is both contributes only its
            // Persistents list, appended in its own order.
            if(logic is IPersistentMulti multiple)
            {
                Persistents.AddRange(multiple.Persistents);
            }
            else if(logic is IPersistent single)
            {
                Persistents.Add(single);
                // Re-sorts into a new list, highest LoadPriority first.
                Persistents = Persistents.OrderByDescending(p => p.LoadPriority).ToList();
            }
        }

        public void OnGameStarted(global::Logic.FacadesBase.GameStartedData lastSaveDate)
        {
            foreach(var logic in logics)
            {
                logic.OnGameStarted(lastSaveDate);
            }
        }
    }
}
