/*
 * Base view for scenarios: Finish asks the injected runner to destroy and unregister the first
 * active scenario that shares this Id.
 */
using strange.extensions.mediation.impl;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Scenarios
{
    using View = strange.extensions.mediation.impl.View;
    public abstract class Scenario : View
    {
        [Inject]
        public IScenarioRunner ScenarioRunner { get; set; }

        public abstract string Id { get; }

        public void Finish()
        {
            ScenarioRunner.Stop(Id);
        }
    }
}
