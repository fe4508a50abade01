using System;
using GalraLio.MyGym.CustomAssets;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors.Settings
{
    /// <summary>
    /// Looks shared by all equipment actors: selection marker colours and sorting layers, the
    /// selection and upgrade pings, and the material policies for wrong placement and locked
    /// equipment (an empty tag turns that swap off).
    /// </summary>
    [Serializable]
    public class EquipmentActorSettings
    {
        public Color activeSelection = Color.green;
        public Color inactiveSelection = Color.white;
        public Color wrongPlacement = Color.red;
        public int selectionNormalLayer;
        public int selectionActiveLayer;
        public int carpetsNormalLayer;
        public int carpetsActiveLayer;

        public Vector3 selectionMarkerScale = new Vector3(1.1f, 1.1f, 1.1f);
        public float selectionMarkerScaleTime = 0.5f;
        public LeanTweenType selectionMarkerEaseType = LeanTweenType.easeInOutSine;
        public Vector3 selectionPingScale = new Vector3(1.1f, 1.1f, 1.1f);
        public float selectionPingTime = 0.15f;
        public LeanTweenType selectionPingEaseType = LeanTweenType.easeOutQuad;

        public Vector3 upgradePingScale = new Vector3(1.2f, 1.2f, 1.2f);
        public float upgradePingTime = 0.2f;
        public LeanTweenType upgradePingEaseType = LeanTweenType.easeOutQuad;
        public Vector3 upgradePingJump = new Vector3(0f, 0.5f, 0f);
        public float upgradePingJumpTime = 0.2f;
        public LeanTweenType upgradePingJumpEaseType = LeanTweenType.easeOutQuad;

        public string wrongPlacementMaterialPolicyTag = string.Empty;
        public string lockedEquipmentMaterialPolicyTag = string.Empty;
        public MaterialsReplacementPolicy defaultMaterialReplacementPolicy;
    }
}
