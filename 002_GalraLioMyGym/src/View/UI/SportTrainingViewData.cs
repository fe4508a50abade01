/*
 * Builds display data for a list of training exercises. For each exercise it reads how many units
 * of the required resource are in storage, and how many sportsmen of the source type are idle,
 * entering or have finished an exercise. It packs these counts, the icons, the localized sport
 * name and the duration into one SportTrainingExerciseViewData per exercise. All work happens once
 * in the constructor, and no reference to storage or the sportsmen logic is kept, so the result is
 * a snapshot that does not follow later changes.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.SportAgency;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.SportAgency.Facade;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;

namespace GalraLio.MyGym.View.UI {
	public class SportTrainingViewData {
		public int exercisesCount;
		public SportTrainingExerciseViewData[] exercises;
		public string headerText;

		public SportTrainingViewData(
                List<SportExercise> exercises,
                IStorage storage, LogicSportsmen sportmanManager,
                LogicSportAgency sportAgencyLogic
            ) {

			// The array size follows the list count; an empty list gives an empty array and no
			// lookups.
			exercisesCount = exercises.Count;
			this.exercises = new SportTrainingExerciseViewData[exercisesCount];

            for (var i = 0; i < exercisesCount; i++) {
                var exercise = exercises[i];
                int resourceCount = storage.GetResourcesCount(exercise.needResource);
                int sportsmanCount = sportmanManager.GetSportsmanCount(
                        exercise.trainFrom, null,
                        PersonState.Idle, PersonState.Entering, PersonState.ExerciseComplete
                    );
                // This one flag switches between the buy text and the train label, so exactly one
                // of the two is enabled for each exercise.
                bool sportmansAvailable = sportsmanCount > 0;

                // Sportsman icons are found by casting the type enum to int as an index into
                // sportsmenIcons, so that list must follow the enum order. The counters are rich
                // text with a fixed denominator of 1: a count of 0 gives "<color=red>0/1</color>"
                // and a count of 3 gives "<color=green>3/1</color>".
                this.exercises[i] = new SportTrainingExerciseViewData() {
					durationText             = PrintHelper.GetTimeString(exercise.duration),
                    targetSportsmanIcon      = SingletonResource<GUICollections>.instance.sportsmenIcons.items[(int)exercise.trainTo].sprite,
                    baseSportsmanIcon        = SingletonResource<GUICollections>.instance.sportsmenIcons.items[(int)exercise.trainFrom].sprite,
                    needResourceIcon         = Storable.GetIcon(exercise.needResource),
                    needResourceText         = String.Format("<color={0}>{1}/1</color>", resourceCount < 1 ? "red" : "green", resourceCount),
                    needSportsmanText        = String.Format("<color={0}>{1}/1</color>", sportsmanCount < 1 ? "red" : "green", sportsmanCount),
					isBuyTextEnabled         = !sportmansAvailable,
					isTrainLabelEnabled      = sportmansAvailable,
					buyButtonGrayMode        = false,
					sportNameText            = Loc.Get(exercise.sportLocNameId)
				};
			}
		}
	}

	/// <summary>
	/// Plain value holder read by the training UI: one instance per exercise, filled only by
	/// SportTrainingViewData.
	/// </summary>
	public class SportTrainingExerciseViewData {		
		public Sprite targetSportsmanIcon;
		public Sprite needResourceIcon;
		public Sprite baseSportsmanIcon;

		public string durationText;
		public string needResourceText;
		public string needSportsmanText;
		public string sportNameText;

		public bool isBuyTextEnabled;
		public bool isTrainLabelEnabled;
		public bool buyButtonGrayMode;
	}
}
