/*
 * One training exercise card. FillData writes the sport name, duration, target and needed
 * sportsman icons and the resource cost into named elements, and greys the buy button on request.
 * Pressing the button passes this view to onButtonPressed, which starts as an empty handler so it
 * can be invoked without a null check.
 */
using System.Security.Policy;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    public class SportsmanTrainingExerciceView : UIBaseView
    {
        public System.Action<SportsmanTrainingExerciceView> onButtonPressed = v => { };

        /// <summary>
        /// The button colour captured at wake, restored whenever gray mode is off.
        /// </summary>
        Color baseButtonColor;

        /// <summary>
        /// Looked up by alias on every access.
        /// </summary>
        public Transform trainButton => genericView.GetTransform("buyButton");

		protected void Awake()
		{
			base.Awake();
            genericView.SetButtonCallback("buyButton", () => onButtonPressed(this));
            // Must run after base.Awake so that the generic view can resolve buyButton.
            baseButtonColor = trainButton.GetComponent<Image>().color;
        }

        public override WindowType Type
        {
            get
            {
                return new OtherWindowType();
            }
        }

        public void FillData(SportTrainingExerciseViewData viewData)
        {
            genericView.SetText("sportName", viewData.sportNameText);
            genericView.SetText("durationText", viewData.durationText);
            genericView.SetSprite("resultSportsman", viewData.targetSportsmanIcon);

            genericView.SetSprite("needResourceIcon", viewData.needResourceIcon);
            genericView.SetText("neededResourceText", viewData.needResourceText);

            genericView.SetSprite("neededSportsmanIcon", viewData.baseSportsmanIcon);
            genericView.SetText("neededSportsmanText", viewData.needSportsmanText);

            // Gray mode only changes the tint; this code leaves the button's click handling as it
            // is.
            this.trainButton.GetComponent<UnityEngine.UI.Image>().color = viewData.buyButtonGrayMode ? Color.gray : this.baseButtonColor;
        }
	}
}
