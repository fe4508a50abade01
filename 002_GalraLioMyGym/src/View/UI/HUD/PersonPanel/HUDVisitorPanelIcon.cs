/*
 * Registers the shared character-panel icon behaviour as a visitor-panel task icon.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.PersonPanel
{
    [AddComponentMenu("Kingdom/View/UI/HUD/Visitor Panel/Visitor Panel Icon")]
    [DisallowMultipleComponent]
	public class HUDVisitorPanelIcon : HUDGenericCharacterPanelIcon {}
}
