/*
 * Moves game state to and from SaveData through the persistents the provider lists. CreateSave has
 * each persistent serialize every IPersistent<T> it implements, keeps the results that are
 * IComponentSave and stamps the header with the current UTC time. LoadFromSave gives each
 * persistent the first save component matching its first component type. Once all persistents are
 * done, it tells each loaded one how much time has passed since the save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Serialization;

namespace GalraLio.MyGym.Logic.Core.Saves
{
    /// <summary>
    /// Builds a save from the game's persistents and loads one back into them.
    /// </summary>
    public interface ISaver
    {
        SaveData CreateSave();

        void LoadFromSave(SaveData save);
    }

    /// <summary>
    /// Each IPersistent&lt;T&gt; gives one component of type T. Loading goes through the
    /// persistents in the provider's order (highest priority first); each is first cleared (OnPreLoad), and one
    /// without its component in the save, or any for an empty save, gets its defaults and OnLoadSkipped.
    /// </summary>
    public class Saver : ISaver
    {
        [Inject]
        public IPersistentsProvider PersistentsProvider { get; set; }

        [Inject]
        public IDateTime DateTime { get; set; }

        public SaveData CreateSave()
        {
            var components = new List<IComponentSave>();
            foreach (var persistent in PersistentsProvider.Persistents)
            {
                foreach (var type in ComponentTypes(persistent))
                {
                    // Reached by reflection because T is known only at run time; a null result or
                    // one that is not an IComponentSave is dropped.
                    var serialize = typeof(IPersistent<>).MakeGenericType(type).GetMethod(nameof(IPersistent<object>.Serialize));
                    if (serialize.Invoke(persistent, null) is IComponentSave component)
                    {
                        components.Add(component);
                    }
                }
            }
            return new LocalSaveData(new SaveModel(new SerializationHeader(DateTime.UtcNow), components));
        }

        public void LoadFromSave(SaveData save)
        {
            var loadTime = DateTime.UtcNow;
            var loaded = new List<IPersistent>();
            // ToList takes a snapshot, so persistents added to the provider during loading are not
            // visited in this pass.
            foreach (var persistent in PersistentsProvider.Persistents.ToList())
            {
                // Loading uses only the first component type the persistent implements.
                var type = ComponentTypes(persistent).FirstOrDefault();
                // IsInstanceOfType also accepts a component of a derived type; the first match in
                // the save wins.
                var component = save.IsEmpty || type == null ? null : save.Result.Components.FirstOrDefault(type.IsInstanceOfType);
                // Runs for every persistent, before its defaults or its data are applied.
                persistent.OnPreLoad();
                if (component == null)
                {
                    persistent.InitDefaultData();
                    persistent.OnLoadSkipped();
                    // Skipped persistents never join the loaded list, so they get no OnPostLoad.
                    continue;
                }

                bool success;
                try
                {
                    var deserialize = typeof(IPersistent<>).MakeGenericType(type).GetMethod(nameof(IPersistent<object>.Deserialize));
                    // Deserialize reports its own success. An exception also counts as failure,
                    // yet OnLoaded still runs and the persistent still gets OnPostLoad.
                    success = (bool)deserialize.Invoke(persistent, new object[] { component });
                }
                catch (Exception e)
                {
                    GalraLio.Debug.LogError($"Loading {type.Name} into {persistent.GetType().Name} failed: {e}");
                    success = false;
                }
                persistent.OnLoaded(success);
                loaded.Add(persistent);
            }

            // The subtraction comes before ??, so a save with no result or no header gives zero;
            // e.g. saved at 10:00 and loaded at 10:05 gives five minutes.
            var timePassed = loadTime - save.Result?.Header?.SaveTimestamp ?? TimeSpan.Zero;
            foreach (var persistent in loaded)
            {
                // Negative elapsed time, when the save stamp is later than the load time, is
                // clamped to zero.
                persistent.OnPostLoad(timePassed < TimeSpan.Zero ? TimeSpan.Zero : timePassed, loadTime);
            }
        }

        private static IEnumerable<Type> ComponentTypes(IPersistent persistent)
        {
            // Yields T for every IPersistent<T> the runtime type implements; a class implementing
            // IPersistent<A> and IPersistent<B> gives A and B.
            return persistent.GetType().GetInterfaces()
                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IPersistent<>))
                .Select(i => i.GetGenericArguments()[0]);
        }
    }
}
