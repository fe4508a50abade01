using System.Collections.Generic;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    /// <summary>
    /// Source of the cut scenes the CutScenesDirector plays by Id.
    /// </summary>
    public interface ICutScenesProvider
    {
        List<CutScene> GetCutScenes();
    }
}
