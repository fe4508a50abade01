/*
 * Training window listing exercise cards. It uses the assigned cards or, when none are set, every
 * card view found among its children, and turns a card's button press into that card's index for
 * onExerciseSelected. FillExercisesFields writes the header and fills the cards in order from the
 * view data.
 */
using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    public class SportsmanTrainingView : UIBaseView
    {
        public delegate void SportExerciseSelectedAction(int exerciseIndex);

        /// <summary>
        /// Starts as an empty handler so it is never null when invoked.
        /// </summary>
        public SportExerciseSelectedAction onExerciseSelected = (int a) => { };

        public SportsmanTrainingExerciceView[] exerciceViews = null;

		protected void Awake()
		{
			base.Awake();
            // Only a null array triggers the child lookup; an assigned array, even an empty one,
            // is used as it is.
            if(exerciceViews== null)
            {
                exerciceViews = gameObject.GetComponentsInChildren<SportsmanTrainingExerciceView>();
            }

            foreach(var exerciceView in exerciceViews)
            {
                    exerciceView.onButtonPressed += (v) =>
                    {
                            // Finds the pressed card's position by reference. If the view is not
                            // in the array, index stays -1 and -1 is still passed on.
                            int index = -1;
                            for (int i = 0; i < exerciceViews.Length; ++i)
                            {
                                if (exerciceViews[i] == v)
                                {
                                    index = i;
                                    break;
                                }
                            }
                            this.onExerciseSelected(index);
                    };
            }
        }

        public override WindowType Type
        {
            get
            {
                return new SportsmanTraining();
            }
        }

        public void FillExercisesFields(SportTrainingViewData viewData)
        {

            // A count mismatch only logs an error; filling still goes ahead.
            if(viewData.exercisesCount!= exerciceViews.Length)
            {
                Debug.LogErrorFormat("Count of exercises {0} no same than exercisec view {1}, can fill wrong valuers", viewData.exercisesCount, exerciceViews.Length);
            }

            genericView.SetText("headerText", viewData.headerText);

            // Fills only the smaller of the two counts, e.g. 4 exercises and 3 cards fill cards 0
            // to 2 and leave the fourth exercise unshown.
            for (int i = 0; i < Mathf.Min(viewData.exercisesCount, exerciceViews.Length); ++i)
            {
                var exerciceData = viewData.exercises[i];
                var exerciceView = exerciceViews[i];
                exerciceView.FillData(exerciceData);
            }
        }
	}
}
