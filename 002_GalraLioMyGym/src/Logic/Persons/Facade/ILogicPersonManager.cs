using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Presentation.Facades.Interfaces.CharacterManager;
using GalraLio.MyGym.Logic.FacadesBase;

namespace GalraLio.MyGym.Logic.Persons.Facade
{
    // The manager's own events, by person id. They share names with the static person events
    // (GalraLio.MyGym.Logic.Persons.Events), which the manager therefore names as Events.X.
    public delegate void CharacterSelectionEvent(int id, bool selected, bool focus);
    public delegate void CharacterStateChangedEvent(int id, PersonState oldState, PersonState newState);
    public delegate void CharacterEnteredRoomEvent(int id);
    public delegate void CharacterLeavingRoomEvent(int id, bool kicked);
    public delegate void CharacterTypeChangedEvent(int id);
    public delegate void CharacterAppearanceChangedEvent(int id);
    public delegate void SportsmanTypeChangedEvent(int id, SportsmanType newSportsmanType);

    /// <summary>
    /// The person manager as its presenter and the game context see it.
    /// </summary>
    public interface ILogicPersonManager : ILogic<ILogicPersonManager, IPresentationCharacterManager>, IPersonManager,
        IPersistent<CharactersSaveModel>
    {
    }
}
