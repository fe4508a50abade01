using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Logic.Quests.Visitor;

namespace GalraLio.MyGym.Presentation.Providers
{
    /// <summary>
    /// The quests presenter as other presenters see it: the quest a character carries.
    /// </summary>
    public interface IQuestsInteractionProvider
    {
        VisitorQuestLogic GetVisitorQuest(int characterId);
        JuiceQuestLogic GetJuiceQuest(int characterId);
    }
}
