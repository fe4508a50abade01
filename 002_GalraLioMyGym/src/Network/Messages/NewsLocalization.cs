/*
 * One language's news text, serialized by Unity and by Json.NET under the keys Language and Text.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace GalraLio.MyGym.Network.Messages
{
    [Serializable]
    public class NewsLocalization
    {

		[JsonProperty("Language")]
		public string Language;

		[TextArea]
		[JsonProperty("Text")]
		public string Message;
    }
}
