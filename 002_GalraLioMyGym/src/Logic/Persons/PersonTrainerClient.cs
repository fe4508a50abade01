using System.Linq;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;

namespace GalraLio.MyGym.Logic.Persons
{
    /// <summary>
    /// A visitor assigned to a trainer: the trainer picks its equipment and exercises; it follows
    /// its trainer when idle. Leaving (kicked or after collecting the quest) frees its slot.
    /// </summary>
    public class PersonTrainerClient : PersonVisitor, IPersonTrainerClientInfo
    {
        public override bool isPlayerControllable => false;
        public override bool canBeTrainedByPlayer => false;

        /// <summary>
        /// The trainer that holds this client in one of its slots.
        /// </summary>
        public PersonTrainer Trainer =>
            PersonManager?.persons.Values.OfType<PersonTrainer>().FirstOrDefault(t => t.IsTrainingClient(id));

        public PersonTrainerClient(PersonTrainerClientData personData) : base(personData) { }

        public PersonTrainerClient(PersonTrainerClientData personData, Person convertFrom) : base(personData, convertFrom) { }

        public static new Person Instantiate(PersonData personData, bool strict)
        {
            return personData.GetType() == typeof(PersonTrainerClientData)
                ? new PersonTrainerClient(personData as PersonTrainerClientData)
                : null;
        }

        public override bool KickRequest()
        {
            Trainer?.UnassignClient(this);
            return base.KickRequest();
        }

        public override bool ClaimQuestRequest(bool forceClaim = false)
        {
            var trainer = Trainer;
            if (!base.ClaimQuestRequest(forceClaim))
                return false;
            trainer?.UnassignClient(this);
            return true;
        }
    }
}
