/*
 * Tracks live scenario instances. Run clones a prefab under a scene object found by name and
 * records the clone. Stop destroys and removes the first record whose Id matches. Init runs after
 * injection and must find the root before any Run, because Run parents each clone to that root.
 */
using System;
using strange.extensions.injector.api;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Scenarios
{
    public class ScenarioRunner : IScenarioRunner
    {
        private const string RootName = "Active Scenarios";

        private readonly List<Scenario> activeScenarios = new List<Scenario>();

        private GameObject root;

        public bool IsAnyScenarioRunning => activeScenarios.Any();

        public T Run<T>(T prefab) where T : Scenario
        {
            var scenarioObject = UnityEngine.Object.Instantiate(prefab, root.transform, false);

            activeScenarios.Add(scenarioObject);

            return scenarioObject;
        }

        public void Stop(string id)
        {
            // Find returns the first match, so with duplicate Ids each Stop removes only one
            // instance; an unknown Id is silently ignored.
            var scenario = activeScenarios.Find(s => s.Id == id);

            if (scenario == null)
            {
                return;
            }

            UnityEngine.Object.Destroy(scenario.gameObject);
            activeScenarios.Remove(scenario);
        }

        [PostConstruct]
        public void Init()
        {
            root = GameObject.Find(RootName);

            if (root == null)
            {
                throw new Exception($"ScenarioRunner error: could not find object '{RootName}'");
            }
        }
    }
}
