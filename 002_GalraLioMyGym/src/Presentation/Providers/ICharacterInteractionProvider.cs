using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Presentation.Facades.Interfaces.CharacterManager;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Actors.Helpers;

namespace GalraLio.MyGym.Presentation.Providers
{
    /// <summary>
    /// The character presenter as other presenters see it: the character actors, the selection and
    /// the exercise events.
    /// </summary>
    public interface ICharacterInteractionProvider
    {
        int selectedCharacterId { get; }

        event OnCharacterSelected onCharacterSelected;
        event OnCharacterDeselected onCharacterDeselected;
        event OnEndExercise onEndExercise;

        ICharacterActor GetCharacterActorBy(int id);
        bool SelectCharacter(int id);
        void DeselectCharacter(int id);
        void KickVisitor(int id);
        CharacterPortrait GetPortrait(PersonAppearance appearance, string typeName);
        void UpdateOverheadUi(int actorId);
    }
}
