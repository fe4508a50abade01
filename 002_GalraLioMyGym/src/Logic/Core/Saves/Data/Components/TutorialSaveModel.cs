/*
 * Defines the TutorialSave save component: the names of finished tutorials, stored under
 * finishedTutorials.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("TutorialSave")]
    public class TutorialSaveModel : IComponentSave
    {
        [JsonProperty("finishedTutorials")]
        public List<string> FinishedTutorials = new List<string>();
    }
}
