namespace GalraLio.MyGym.Logic.Quests.Base
{
    /// <summary>
    /// A quest whose timer LogicQuests advances every frame.
    /// </summary>
    public interface IBaseQuestLogicTime
    {
        void UpdateTime();
    }
}
