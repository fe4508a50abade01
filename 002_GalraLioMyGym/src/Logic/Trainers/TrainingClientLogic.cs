/*
 * Wraps one client slot of a trainer at position idx, derives its state and quest progress from
 * the assigned client, and writes the client's id back into personData.clientIds whenever the
 * client is changed.
 */
using System;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Persons;

namespace GalraLio.MyGym.Logic.Trainers
{
    public class TrainingClientLogic
    {
        PersonTrainerData personData;
        PersonTrainerClient client_;
        int idx;
        /// <summary>
        /// Called with idx on every state read, so lock status is checked live, not cached.
        /// </summary>
        Func<int, bool> isLocked;

        public int lvlUnlock { get; private set; }

        public PersonTrainerClient client
        {
            get { return client_; }
            set { SetClient(value); }
        }

        public TrainerClientType state { get { return GetState(); } }

        public bool assigned { get { return client != null; } }
        /// <summary>
        /// A client without a visitorQuest counts as completed; an empty slot never does.
        /// </summary>
        public bool completed { get { return client == null ? false : (client.visitorQuest == null ? true : client.visitorQuest.Completed); } }
        public int iterationsGoal { get { return client == null || client.visitorQuest == null ? 0 : client.visitorQuest.IterationsGoal; } }
        public int iterationsDone { get { return client == null || client.visitorQuest == null ? 0 : client.visitorQuest.IterationsDone; } }

        public TrainingClientLogic(PersonTrainerData personData, int idx, PersonTrainerClient client, Func<int, bool> isLocked, int lvlUnlock)
        {
            this.personData = personData;
            this.client_ = client;
            this.idx = idx;
            this.isLocked = isLocked;
            this.lvlUnlock = lvlUnlock;
        }

        /// <summary>
        /// Checks run in priority order: a locked slot reports Locked even with a client assigned,
        /// then Empty, then Done, then InProgress.
        /// </summary>
        TrainerClientType GetState()
        {
            if (isLocked(idx))
            {
                return TrainerClientType.Locked;
            }
            else if (client == null)
            {
                return TrainerClientType.Empty;
            }
            else if (completed)
            {
                return TrainerClientType.Done;
            }
            return TrainerClientType.InProgress;
        }

        void SetClient(PersonTrainerClient client)
        {
            client_ = client;
            // Clearing the slot stores PersonData.InvalidId; the constructor never writes here, so
            // only later assignments update clientIds.
            personData.clientIds[idx] = client != null ? client.id : PersonData.InvalidId;
        }

        public override string ToString()
        {
            // An empty slot prints its state name, such as Empty or Locked; an assigned one prints
            // id and name.
            if (!assigned)
            {
                return state.ToString();
            }

            return string.Format("{0} ({1})", client.id, client.name);
        }
    }
}
