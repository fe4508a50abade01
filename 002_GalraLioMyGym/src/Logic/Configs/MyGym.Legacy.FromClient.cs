/*
 * Reads A/B test feature configs from JSON and answers which UI windows are under test and with
 * what key. FeatureConfigConverter loads each object, lowercases its whole JSON text, and builds a
 * WindowFeatureConfig when the type is "window", giving null for a NoWindow window or any other
 * type. FeaturesTester copies the feature list from DataTables after injection and looks up window
 * configs by WindowType.
 */
namespace GalraLio.MyGym.Logic.Configs
{
    using JetBrains.Annotations;
    using Newtonsoft.Json;
    using GalraLio.Utils;
    using View.UI;

    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public abstract class FeatureConfig
    {
    }

    public class WindowFeatureConfig: FeatureConfig
    {
        [JsonProperty("window"), JsonConverter(typeof(WindowTypeErrorConverter))]
        public WindowType Window { get; private set; }

        [JsonProperty("key")]
        public string Key { get; private set; }
    }
}

namespace GalraLio.MyGym.Logic.Configs
{
    using System;
    using System.Linq;
    using JetBrains.Annotations;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using GalraLio.MyGym.View.UI;
    using GalraLio.MyGym.View.UI.WindowTypes;
    using Debug = GalraLio.Debug;

    public class FeatureConfigConverter: JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The converter only reads; serializing a FeatureConfig through it throws.
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jo = JObject.Load(reader);

            var type = jo["type"];
            // Lowercasing the whole text also lowercases values, so a key "VariantA" comes back as
            // "varianta"; property names then match the lowercase JsonProperty names.
            var jsonString = jo.ToString().ToLower();

            // The switch compares the type value as read, before lowercasing, and
            // case-sensitively.
            var typeValue = type.Value<string>();
            switch(typeValue)
            {
                case "window":
                    // Deserializing the concrete type does not re-enter this converter, because
                    // CanConvert accepts only the abstract base type.
                    var result = JsonConvert.DeserializeObject<WindowFeatureConfig>(jsonString);

                    // A config whose window resolves to NoWindow is dropped by returning null
                    // instead of an object.
                    if(result.Window is NoWindow)
                    {
                        return null;
                    }

                    return result;
            }

            return null;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(FeatureConfig);
        }
    }
}

namespace GalraLio.MyGym.Logic.Configs
{
    using System.Collections.Generic;
    using System.Linq;
    using Data;
    using JetBrains.Annotations;
    using strange.extensions.injector.api;
    using View.UI;
    using Debug = GalraLio.Debug;

    [UsedImplicitly]
    public class FeaturesTester: IAbTester
    {
        private List<FeatureConfig> features;

        [Inject]
        [UsedImplicitly]
        public DataTables DataTables { get; set; }

        [PostConstruct]
        public void Init()
        {
            // The list is copied once after injection; later changes to DataTables.Features are
            // not seen here.
            this.features = this.DataTables.Features.ToList();
        }

        public bool IsWindowTesting(WindowType id)
        {
            // OfType skips null entries and configs of other kinds.
            return this.features.OfType<WindowFeatureConfig>().Any(config => config.Window == id);
        }

        public string GetWindowKey(WindowType id)
        {
            // If one window appears in several configs, the first one in the list gives the key.
            var windowFeature = this.features.OfType<WindowFeatureConfig>().FirstOrDefault(feature => feature.Window == id);

            if(windowFeature == null)
            {
                Debug.LogError($"Trying to fetch key for window {id} which is not under A/B test now, returning default");
                // Windows not under test get the fixed key "default" after an error is logged.
                return "default";
            }

            return windowFeature.Key;
        }
    }
}
