/*
 * Registry that maps each storable id to one shared instance. The constructor creates and
 * registers every known type once, so lookups return the same object each time. A lookup by string
 * gives Storable.Unknown for a null or unregistered id. A lookup by generic type scans for an
 * exact runtime-type match. A duplicate id is logged and the first registration is kept. Icons
 * come from ResourcesProvider, which is injected after construction, so GetIcon works only once
 * injection has run. Storable's static helpers reach this registry through
 * Storable.StorablesFactory.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.JuiceBar;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Storables
{
    public class StorablesFactory
    {
        [Inject] public IResourcesProvider ResourcesProvider { get; set; }
        
        /// <summary>
        /// Keyed by each type's Id and holds one instance per registered type.
        /// </summary>
        private IDictionary<string, StorableType> map = new Dictionary<string, StorableType>();
    
        public StorablesFactory()
        {
            //Equipment
            Register<Wrench>();
            Register<Brick>();
            Register<Cement>();
            Register<Ruler>();
            Register<Drill>();
            
            //Requirements
            Register<Saw>();
            Register<ProductionHelmet>();
            Register<Ink>();
            Register<Hammer>();

            //Facade
            Register<BottleOfWater>();
            Register<CyclingHelmet>();
            Register<ProtectiveJacket>();
            Register<BoxingGloves>();
            Register<Kimono>();
            Register<FightingHelmet>();
            Register<PingPongRocket>();
            Register<TennisRocket>();
            Register<Pelota>();
            Register<GymnasticsBall>();
            Register<Hulahoop>();
            Register<JugglingClub>();
            
            //Mixer
            Register<Apple>();
            Register<Banana>();
            Register<Orange>();
            Register<Coconut>();
            Register<Grapefruit>();
            Register<Pineapple>();
            
            Register<AppleJuice>();
            Register<BananaJuice>();
            Register<OrangeJuice>();
            Register<SkinnyBlast>();
            Register<BeautyBlast>();
            Register<SleepySeeds>();
            Register<FoundationOfYouth>();
            Register<HormoneHelper>();
        }

        public void Register<T>() where T: StorableType, new()
        {
            // Id is an instance property, so one instance has to be created to read its key, and
            // that instance is the one stored.
            var storableType = new T();
            var id = storableType.Id;
            // First registration wins: if a second type returns an Id already present, an error is
            // logged and that type is left out of the map.
            if (map.ContainsKey(id))
            {
                Debug.LogError($"Storabel with id {id} already registered");
                return;
            }
            map[id] = storableType;
        }

        public StorableType Get(string id)
        {
            // Dictionary lookups throw on a null key, so null is answered with the sentinel up
            // front.
            if (id == null)
            {
                return Storable.Unknown;
            }
            
            // On a miss TryGetValue leaves value null, which the next line replaces with the
            // sentinel.
            map.TryGetValue(id, out var value);
            return value ?? Storable.Unknown;
        }

        public StorableType Get<T>() where T: StorableType
        {
            // Linear scan that compares exact runtime types, so a subclass of T does not match,
            // and a type that was never registered yields Unknown.
            return map.Values.FirstOrDefault(type => type.GetType() == typeof(T)) ?? Storable.Unknown;
        }
        
        public Sprite GetIcon(string id)
        {
            // Relies on the injected provider; this is never set in the constructor.
            return ResourcesProvider.GetStorableIcon(id);
        }
    }
}
