/*
 * A HUD button that opens the event map window and can be enabled only while the injected career
 * center reports the career as available.
 */
using GalraLio.MyGym.Career.Views.UI.Windows;
using GalraLio.MyGym.Modules.Career;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Career.Persons.Views
{
	/// <summary>
	/// Кнопка карьерного хода
	/// </summary>
	public class EventMapHudButton : HudWindowOpener
	{
		[Inject] public ICareerCenter CareerCenter { get; set; }

		/// <inheritdoc/>
		public override WindowType Type => new EventMapWindowType();

		/// <inheritdoc />
		protected override bool CanBeEnabled => CareerCenter.IsCareerAvailable;
	}
}
