/*
 * Unity component that ties a Persona to its scene object. Awake caches the NavMeshAgent,
 * NavigationController and Animator from the same object. Init then sets the Persona and renames
 * the object. The navigation properties read the cached agent, so they work only after Awake.
 * Actor settings, body controller and runtime setup data are assigned from outside, and
 * RebuildAppearance needs the last two. The view also keeps a reference to one overhead icon,
 * which it can destroy.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Actors.Helpers;
using GalraLio.MyGym.View.Actors.Settings;
using GalraLio.MyGym.View.Actors.Setup;
using GalraLio.MyGym.View.NavigationHelpers;
using GalraLio.MyGym.View.Rooms;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;


namespace GalraLio.MyGym.Persons.Views
{
    public class PersonView : MonoBehaviour, IPersonView
    {
        public Persona Person { get; private set; }
        public CharacterActorSettings ActorSettings { get; set; }
        public Animator Animator { get; set; }
        public CharacterBodyController BodyController { get; set; }
        public RuntimeCharacterSetupData RuntimeCharacterSetupData { get; set; }

        public int NavigationAreaMask => agent.areaMask;

        public float NavigationAgentRadius => agent.radius;

        public NavMeshAgent NavMeshAgent => agent;

        public PersonAppearance Appearance => Person.Appearance;

        private NavMeshAgent agent;
		private NavigationController navigationController;

		[UsedImplicitly]
        private void Awake()
        {
            agent = GetComponent<NavMeshAgent>();
			navigationController = GetComponent<NavigationController>();

            Animator = GetComponent<Animator>();
        }

        [System.Obsolete]
        public Vector3 ConvertRoomCoordinatesToWorldPoint(RoomCoordinates coordinates)
        {
            // Picks the first RoomConductor named Club; First throws when no such object exists.
            var conductor = FindObjectsOfType<RoomConductor>().First(it => it.name == "Club");
            // Maps room coordinates into the room object's local space, then transforms them to
            // world space.
            return conductor.roomObject.transform.TransformPoint(conductor.coordsMapper.ConvertPositionFromRoomCooordinates(coordinates));
        }

	    public GameObject GameObject => gameObject;

	    public NavigationController NavigationController => navigationController;

	    public Vector3 Position => transform.position;

        public void Init(Persona person)
        {
            Person = person;
            // Example: a persona named X whose current type is Y names the object "X (Y)".
            name = $"{person.Name} ({person.CurrentType.GetType().Name})";
        }

        private PersonOverheadIcon iconHolder;

        /// <summary>
        /// Only stores the reference; RemoveAnyOverheadIcon later destroys whichever icon was set
        /// last.
        /// </summary>
        public void SetOverheadIcon(PersonOverheadIcon iconHolder)
        {
            this.iconHolder = iconHolder;
        }

        public void RebuildAppearance()
        {
            BodyController.Customize(RuntimeCharacterSetupData, Appearance);
        }

        public void RemoveAnyOverheadIcon()
        {
            // Destroy runs only when an icon is held, and the field is cleared either way, so a
            // second call does nothing.
            if (iconHolder != null)
            {
                Destroy(iconHolder.gameObject);
            }

            iconHolder = null;
        }
    }
}
