/*
 * Inspector-editable debug options for login identity, local saving and simulated purchase and
 * save failures, exposed through an InspectorSettings wrapper.
 */
using GalraLio.MyGym.Core.Strange.Entities;
using UnityEngine;
using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Logic
{
    public class DebugSettingsData : ScriptableObject
    {
        [Header("Login as (readonly)")]
        [Tooltip("Leave blank to use Profile Id")]
        public string ClientId;
        [Tooltip("Ignored if Client ID set")]
        public string ProfileId;

        [Header("Other options")]
        public bool UseLocalSave;    

        [Header("Testing")]
        [Tooltip("Return error response instead of actual check")]
        public bool SimulatePurchaseResponse = false;

        [Tooltip("Throw some exception during processing local and remoote save")]
        public bool SimulateSaveParsingError = false;

        [Tooltip("Returning error value")]
        public PurchaseFailureReason ReasonToSimulate;
    }

    public class DebugSettings : InspectorSettings<DebugSettingsData>
    {
        /// <summary>
        /// Creates a new instance on every read, so each caller gets field defaults and changes to
        /// one copy are not seen by later reads.
        /// </summary>
        public override DebugSettingsData Data => ScriptableObject.CreateInstance<DebugSettingsData>();
    }
}
