/*
 * Simulates, for one room, the trainer-led workouts that would have happened while the game was
 * closed. The constructor takes a snapshot of eligible equipment and trainer clients. It stamps
 * each with the time it becomes free, counting from save time (load time minus elapsed time).
 * Simulate then takes clients in order of availability and offers each one groups of equipment,
 * earliest first. For each exercise it records, it moves the availability of both the client and
 * the equipment forward. Passes repeat after any pass that started an exercise, and stop once a
 * whole pass starts none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Estate;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GalraLio.MyGym.Logic.Persons
{
	public class OfflineTrainer
	{
		/// <summary>
		/// Upper bound of the simulation: an exercise must start before this time, and anything
		/// free only at or after it is never picked.
		/// </summary>
		private readonly DateTime loadTimeUTC;
		private readonly OfflineTrainerClient[] clients;
		private readonly OfflineEquipment[] equipment;
		
		/// <summary>
		/// Lower cursor over client availability; it starts at save time and moves to each
		/// processed group's time, so clients free earlier than it are skipped in later passes.
		/// </summary>
		private DateTime currentTimePosition;

		public OfflineTrainer(RoomType roomName, IDictionary<int, Equipment> allEquipment, IDictionary<int, Person> allPersons, DateTime loadTimeUTC, TimeSpan timePassedSinceSave)
		{
			this.loadTimeUTC = loadTimeUTC;

			Debug.Log($"Offline trainer is trying to simulate: {loadTimeUTC}, since last save: {timePassedSinceSave}");

			// Example: loading at 12:00 after 3 hours away starts the cursor at 09:00.
			currentTimePosition = loadTimeUTC - timePassedSinceSave;

			// Below the threshold both arrays stay null and Simulate returns at once.
			if (timePassedSinceSave >= DataTables.instance.balanceData.Characters.Trainers.offlineTrainerActivationMinPassedTime)
			{
				equipment = allEquipment.Values
					.Where(e => e.isPotentiallyAvailableForUse && e.roomName == roomName)
					.Select(e => new OfflineEquipment(e, GetInitialEquipmentAvailability(allPersons, e, loadTimeUTC, timePassedSinceSave)))
					.Where(oe => oe.availableSince < loadTimeUTC)
					.ToArray();

				clients = allPersons.Values
					.OfType<PersonTrainerClient>()
					.Where(p => p.isNotLeavingOrDead &&
								p.roomType == roomName &&
								p.Trainer != null &&
								p.visitorQuest != null && !p.visitorQuest.Completed && !p.visitorQuest.Claimed)
					.Select(p => new OfflineTrainerClient(p, GetInitialPersonAvailability(p, loadTimeUTC, timePassedSinceSave)))
					.Where(op => op.availableSince < loadTimeUTC)
					.ToArray();
			}
		}

		public void Simulate()
		{
			if (equipment == null || equipment.Length == 0 || clients == null || clients.Length == 0)
			{
				return;
			}

			bool exerciseStarted;
			do
			{
				exerciseStarted = false;

				// Clients are grouped again on every pass because the previous pass changed their
				// availability times.
				var clientGroups = OrderAndGroupAvailableClients();
				if (clientGroups == null)
				{
					break;
				}

				foreach (var clientGroup in clientGroups)
				{
					foreach (var client in clientGroup)
					{
						// Equipment is regrouped for each client so that equipment just taken by
						// an earlier client shows up under its new time.
						var equipmentGroups = OrderAndGroupAvailableEquipment();
						if (equipmentGroups == null)
						{
							continue;
						}

						foreach (var equipmentGroup in equipmentGroups)
						{
							Exercise chosenExercise;
							// Groups are offered earliest first, and the first group that yields
							// both equipment and an exercise ends the search for this client.
							var chosenEquipment = client.person.SelectTrainingEquipmentCandidateAndExercise(equipmentGroup.Select(eg => eg.equipment), out chosenExercise);
							if (chosenEquipment != null && chosenExercise != null)
							{
								var usedEquipment = equipmentGroup.First(e => e.equipment == chosenEquipment);
								TimeSpan startupDelay = CalculateStartupDelay(chosenExercise.duration);
								// The start is the later of the two free times plus the random
								// delay: equipment free at 10:00, client at 10:05 and a 2 minute
								// delay give 10:07.
								DateTime exerciseStartTime = Max(usedEquipment.availableSince, client.availableSince) + startupDelay;
								bool exerciseSkippedCauseDead = false;

								// A start at or after load time records nothing, and the next
								// equipment group is tried.
								if (exerciseStartTime < loadTimeUTC)
								{
									if (client.person.DoOfflineExercise(out exerciseSkippedCauseDead, chosenEquipment, chosenExercise,
										exerciseStartTime, loadTimeUTC, ExerciseInitiator.Trainer))
									{
										// A skip caused by death pins both the client and the
										// equipment to load time, which takes them out of every
										// later selection.
										var nextAvailableTime = exerciseSkippedCauseDead ? loadTimeUTC : exerciseStartTime + chosenExercise.duration;
										client.availableSince = nextAvailableTime;
										usedEquipment.availableSince = nextAvailableTime;
										exerciseStarted = true;
										break;
									}
								}
							}
						}
					}

					// Clients in this group that started nothing now sit behind the cursor and are
					// not offered again.
					currentTimePosition = clientGroup.Key;

					if (exerciseStarted)
					{
						break;
					}
				}
			} while (exerciseStarted);
		}

		/// <summary>
		/// On equal values the second argument is returned.
		/// </summary>
		public static T Max<T>(T x, T y) where T : struct, IComparable<T>
		{
			if (Comparer<T>.Default.Compare(x, y) > 0)
			{
				return x;
			}
			return y;
		}

		/// <summary>
		/// A working machine whose occupant is mid-workout frees up at that workout's end. A
		/// pending machine frees up at its pending person's end time, or at save time if that end
		/// time is unset. Any other usable machine is free from save time. Every other case,
		/// including working equipment with no working-out occupant, returns load time and is
		/// filtered out.
		/// </summary>
		private static DateTime GetInitialEquipmentAvailability(IDictionary<int, Person> allPersons, Equipment equipment, DateTime loadTimeUTC, TimeSpan timePassedSinceSave)
		{
			if (equipment.state == EquipmentState.Working)
			{
				if (equipment.isOccupied && allPersons.TryGetValue(equipment.occupantCharacterId, out Person person) &&
					person.state == PersonState.Workout)
				{
					return person.exerciseEndTime;
				}
			}
			else if (equipment.state == EquipmentState.WorkPending)
			{
				var person = allPersons.Values.FirstOrDefault(p => p.state == PersonState.WorkoutPending && p.roomType == equipment.roomName && p.workoutEquipmentId == equipment.id);
				if (person != null)
				{
					if (person.exerciseEndTime == DateTime.MinValue)
					{
						return loadTimeUTC - timePassedSinceSave;
					}
					return person.exerciseEndTime;
				}
			}
			else if (equipment.isUsable)
			{
				return loadTimeUTC - timePassedSinceSave;
			}
			return loadTimeUTC;
		}

		/// <summary>
		/// Idle or finished persons are free from save time, and persons working out are free at
		/// their exercise end. Pending persons follow the same unset end time rule as equipment,
		/// and any other state yields load time, which excludes them.
		/// </summary>
		private static DateTime GetInitialPersonAvailability(Person person, DateTime loadTimeUTC, TimeSpan timePassedSinceSave)
		{
			if (person.state == PersonState.Idle || person.state == PersonState.ExerciseComplete)
			{
				return loadTimeUTC - timePassedSinceSave;
			}

			if (person.state == PersonState.Workout)
			{
				return person.exerciseEndTime;
			}
			if (person.state == PersonState.WorkoutPending)
			{
				if (person.exerciseEndTime == DateTime.MinValue)
				{
					return loadTimeUTC - timePassedSinceSave;
				}
				return person.exerciseEndTime;
			}

			return loadTimeUTC;
		}

		private static TimeSpan CalculateStartupDelay(TimeSpan duration)
		{
			TimeSpan startupDelay = TimeSpan.Zero;
			float offlineExerciseMultiplyTimeMin = DataTables.instance.balanceData.Characters.Trainers.offlineExerciseMultiplyTimeMin;
			float offlineExerciseMultiplyTimeMax = DataTables.instance.balanceData.Characters.Trainers.offlineExerciseMultiplyTimeMax;
			if (duration > TimeSpan.Zero && offlineExerciseMultiplyTimeMin > 0 && offlineExerciseMultiplyTimeMax >= offlineExerciseMultiplyTimeMin)
			{
				float multiplier = Random.Range(offlineExerciseMultiplyTimeMin, offlineExerciseMultiplyTimeMax);
				// Adds duration times the multiplier minus one: a 60 second exercise with a
				// multiplier of 1.5 gets 30 seconds.
				startupDelay = TimeSpan.FromSeconds(duration.TotalSeconds * multiplier) - duration;
			}

			var minAddTime = DataTables.instance.balanceData.Characters.Trainers.offlineExerciseAddTimeMin;
			var maxAddTime = DataTables.instance.balanceData.Characters.Trainers.offlineExerciseAddTimeMax;
			if (minAddTime > TimeSpan.Zero && maxAddTime >= minAddTime)
			{
				// The optional fixed extra time is drawn on top of that, in seconds, between the
				// configured bounds.
				startupDelay += TimeSpan.FromSeconds(Random.Range((float)minAddTime.TotalSeconds, (float)maxAddTime.TotalSeconds));
			}

			return startupDelay;
		}

		/// <summary>
		/// Wraps equipment together with a mutable free time that only the simulation moves.
		/// </summary>
		private class OfflineEquipment
		{
			public readonly Equipment equipment;
			public DateTime availableSince;

			public OfflineEquipment(Equipment equipment, DateTime availableSince)
			{
				this.equipment = equipment;
				this.availableSince = availableSince;
			}
		}

		private class OfflineTrainerClient
		{
			public readonly PersonTrainerClient person;
			public DateTime availableSince;

			public OfflineTrainerClient(PersonTrainerClient person, DateTime availableSince)
			{
				this.person = person;
				this.availableSince = availableSince;
			}
		}

		/// <summary>
		/// Repeats the constructor's quest check on every pass, together with the load time bound.
		/// </summary>
		private bool CanTrainOffline(OfflineTrainerClient client)
		{
			return client.availableSince < loadTimeUTC &&
				   client.person.visitorQuest != null && !client.person.visitorQuest.Completed && !client.person.visitorQuest.Claimed;
		}

		private IEnumerable<IGrouping<DateTime, OfflineTrainerClient>> OrderAndGroupAvailableClients()
		{
			return clients
				.Where(p => p.availableSince >= currentTimePosition && CanTrainOffline(p))
				.OrderBy(p => p.availableSince)
				.GroupBy(p => p.availableSince, p => p);
		}

		private bool CanBeUsedOffline(OfflineEquipment equipment)
		{
			return equipment.availableSince < loadTimeUTC && equipment.equipment.isPotentiallyAvailableForUse;
		}

		private IEnumerable<IGrouping<DateTime, OfflineEquipment>> OrderAndGroupAvailableEquipment()
		{
			return equipment
				.Where(e => CanBeUsedOffline(e))
				.OrderBy(e => e.availableSince)
				.GroupBy(e => e.availableSince, e => e);
		}
	}
}
