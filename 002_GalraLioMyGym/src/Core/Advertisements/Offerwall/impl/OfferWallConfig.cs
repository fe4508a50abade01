/*
 * Holds one offer wall placement's settings read from JSON: the placement name, whether it is
 * enabled, and the trigger conditions that decide when it activates.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Common.Triggers;

namespace GalraLio.MyGym.Core.Advertisements.Offerwall.impl
{
  public class OfferWallConfig
  {
    [JsonProperty("placement")]
    public string Placement { get; private set; }

    [JsonProperty("enabled")]
    public bool Enabled { get; private set; }

    [JsonProperty("conditions")]
    public List<Trigger> Conditions { get; private set; }
  }
}
