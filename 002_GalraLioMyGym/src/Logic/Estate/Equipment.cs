/*
 * Models one piece of gym equipment as a state machine stored in a shared EquipmentData record.
 * The states cover assembly or unlocking, waiting for assembly confirmation, idle, a pending or
 * running exercise, broken, help requested or received, and repairing. Timed phases write an end
 * time into the data and start a coroutine that waits for the game to start and for the clock to
 * pass that end time, then completes the phase. Loading resumes these phases, or finishes them,
 * from the saved end time. Every state change goes through ChangeState, which requests a save,
 * sends analytics when the equipment breaks or starts repair, and raises both a static event and
 * the injected signal. Skip pricing and outcomes come from the injected skip strategy.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using GalraLio;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Collections;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Estate.Events;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Network.Messages;
using GalraLio.Utils;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace GalraLio.MyGym.Logic.Estate
{
	/// <summary>
	/// Range of health removed by one use of the equipment. When minHPCost is at least maxHPCost,
	/// EndExercise subtracts exactly minHPCost; otherwise it subtracts a random value from min to
	/// max inclusive.
	/// </summary>
	[Serializable]
	public struct EquipmentUseHPCosts
	{
		public int minHPCost;
		public int maxHPCost;

		public EquipmentUseHPCosts(int minHPCost, int maxHPCost)
		{
			this.minHPCost = minHPCost;
			this.maxHPCost = maxHPCost;
		}
	}

	public class Equipment : IEquipmentInfo, ISkippable, ITimedProcess
	{
		//---------------------------------------------------------------------
		// FIELDS
		//---------------------------------------------------------------------
		[Inject]
		public IPlayerProfileManager PlayerProfile { get; set; }
		[Inject]
		public IEquipmentManager EquipmentManager { get; set; }
		[Inject]
		public EquipmentStateChanged EquipmentStateChanged { get; set; }
		[Inject]
		public ICoroutineProvider Coroutiner { get; set; }
		[Inject]
		public IAnalytics Analytics { get; set; }
		[Inject]
		public SaveRequested SaveRequested { get; set; }
		[Inject]
		public Game Game { get; set; }
		[Inject]
		public LogicAdvertisements LogicAdvertisements { get; set; }
		[Inject]
		public ISkipStrategy SkipStrategy { get; set; }
		[Inject]
		public IDateTime DateTime { get; set; }
		
		/// <summary>
		/// The running assembly or repair coroutine, kept so that Destroy or an early completion
		/// can stop it; null when no timed job runs.
		/// </summary>
		private IEnumerator currentJob;
		
		/// <summary>
		/// When set, replaces the manager's assembly or repair skip settings.
		/// </summary>
		private ISkipSettings customSkipSettings;

		//---------------------------------------------------------------------
		// ACCESSORS
		//---------------------------------------------------------------------
		public int id => data.id;
		public EstateType estateType => data.estateType;
		public EquipmentPlacement placement => data.placement;
		public EquipmentState state => data.state;
		public RoomType roomName => data.roomName;
		public string staticEquipmentName => data.staticEquipmentName;
		public int occupantCharacterId => data.occupantCharacterId;
		public float assemblyTotalTime => data.assemblyTotalTime;
		public DateTime assemblyEndTime => data.assemblyEndTime;
		public int health => data.health;
		public int upgradeLevel => data.upgradeLevel;
		public bool isOccupied => data.isOccupied;
		public bool isUsable => data.isUsable;
		public bool isPotentiallyAvailableForUse => data.isPotentiallyAvailableForUse;
		public bool isSelectable => data.isSelectable;
		public bool isEditable => data.isEditable;
		public bool canSellOrStore => data.canSellOrStore;
		public bool isStatic => data.isStatic;
		public bool isBroken => data.isBroken;
		public bool isRepairing => data.isRepairing;
		public bool isInDelivery => data.isInDelivery;
		public bool affectsStyle => data.affectsStyle;
		public bool isLocked => data.isLocked;
		public StaticEquipmentID staticEquipmentId => data.staticEquipmentId;

		/// <summary>
		/// Every accessor reads through this, so Init must run before any of them is used.
		/// </summary>
		protected EquipmentData data { get; set; }

		private int showAtLevel;
		/// <summary>
		/// Non-static equipment always passes, and so does static equipment whose showAtLevel is 0
		/// or less; otherwise the player level must reach showAtLevel. For example, showAtLevel 5
		/// fails at level 4 and passes at level 5.
		/// </summary>
		public bool meetsLevelRequirement => !isStatic || this.showAtLevel <= 0 || !(this.PlayerProfile.level < showAtLevel);

		public EquipmentFixedMessage LatestFixedMessage { get; set; }
		
		
		private Exercise currentExercise;

		public void SetPlacement(EquipmentPlacement placement)
		{
			data.placement = placement;
		}

		//---------------------------------------------------------------------
		// PUBLIC METHODS
		//---------------------------------------------------------------------
		public void Init(EquipmentData data, int showAtLevel = 0)
		{
			this.data = data;
			this.showAtLevel = showAtLevel;
		}

		/// <summary>
		/// Returns this instance only during assembly or repair, and null in every other state.
		/// </summary>
		public ISkippable Skippable
			=> state == EquipmentState.Assembling || state == EquipmentState.Repairing
				? this
				: null;

		/// <summary>
		/// Compares by reference identity, so a different EstateType instance with equal values
		/// does not match.
		/// </summary>
		public bool CanDoExercise(Exercise exercise)
			=> ReferenceEquals(exercise.equipment, estateType);

		/// <summary>
		/// Disabled outside the timed phases, and also when the end time is MinValue, which is the
		/// value both completion methods write.
		/// </summary>
		public SkipMode SkipMode
			=> (state == EquipmentState.Assembling || state == EquipmentState.Repairing)
			   && (assemblyEndTime != DateTime.MinValue)
				? SkipStrategy.GetSkipMode(this.SkipSettings, this.TimeLeft)
				: SkipMode.Disabled;

		public ISkipSettings SkipSettings
		{
			// Only Assembling uses AssemblySkipSettings; every other state, Repairing included,
			// falls back to RepairSkipSettings.
			get => customSkipSettings ?? (state == EquipmentState.Assembling ? 
				    EquipmentManager.AssemblySkipSettings : 
				    EquipmentManager.RepairSkipSettings);
			set => customSkipSettings = value;
		}

		public string SkipContextTag 
			=> state == EquipmentState.Assembling
				? "Assembly"
				: state == EquipmentState.Repairing
					? "Repair"
					: null;

		public DateTime EndTime => assemblyEndTime;
		public float TotalTime => (assemblyEndTime == DateTime.MaxValue) ? float.MaxValue : assemblyTotalTime;
		/// <summary>
		/// A MaxValue end time counts as endless. Otherwise the result is the seconds from now to
		/// the end time, which turns negative once that time has passed; an end time 90 s away
		/// gives 90.
		/// </summary>
		public float TimeLeft => (assemblyEndTime == DateTime.MaxValue) ? float.MaxValue : (float)(assemblyEndTime - DateTime.UtcNow).TotalSeconds;

		/// <summary>
		/// The seconds left are rounded before pricing, so 12.6 s is charged as 13.
		/// </summary>
		public ItemPrice SkipCost => (state == EquipmentState.Assembling || state == EquipmentState.Repairing)
		                             && assemblyEndTime != DateTime.MaxValue
			? SkipStrategy.GetSkipCost(SkipSettings, Mathf.RoundToInt(TimeLeft))
			: null;

		/// <summary>
		/// New equipment always starts by assembling. The birth event fires after the state is
		/// Assembling and before the assembly coroutine starts.
		/// </summary>
		public virtual void OnPostCreate()
		{
			data.state = EquipmentState.Assembling;
			StartAssembly(
				() => StaticEvent<EquipmentBirthEvent.Delegate, Equipment, bool>.Send(this, false));
		}

		public virtual void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
		{
			if (data.state == EquipmentState.Assembling)
			{
				// A missing total time is rebuilt from the time remaining, with 1 second as the
				// floor. An end 30 s after load gives 30; an end that has already passed gives 1.
				if (data.assemblyTotalTime <= 0)
				{
					data.assemblyTotalTime = Math.Max(1f, 
						(float)(data.assemblyEndTime - loadTimeUTC).TotalSeconds);
				}
				
				// A MinValue end time, or one already reached, completes at once without the
				// skipped flag; otherwise the coroutine waits out the remainder.
				if (data.assemblyEndTime == DateTime.MinValue || loadTimeUTC >= data.assemblyEndTime)
				{
					AssemblyComplete(false);
				}
				else
				{
					currentJob = AssemblyJob();
					Coroutiner.StartCoroutine(currentJob);
				}
			}
			else if (data.state == EquipmentState.Repairing)
			{
				if (data.assemblyTotalTime <= 0)
				{
					data.assemblyTotalTime = Math.Max(1f, 
						(float)(data.assemblyEndTime - loadTimeUTC).TotalSeconds);
				}
				if (data.assemblyEndTime == DateTime.MinValue || loadTimeUTC >= data.assemblyEndTime)
				{
					RepairComplete();
				}
				else
				{
					currentJob = RepairJob();
					Coroutiner.StartCoroutine(currentJob);
				}
			}
			else if (data.state == EquipmentState.Broken)
			{
				// Broken equipment only re-announces that repair is needed; its state does not
				// change.
				StaticEvent<EquipmentRepairRequiredEvent.Delegate, Equipment>.Send(this);
			}
		}

		/// <summary>
		/// Stops only the timed coroutine; state and data are left unchanged.
		/// </summary>
		public virtual void Destroy()
		{
			if (currentJob != null)
			{
				Coroutiner.StopCoroutine(currentJob);
				currentJob = null;
			}
		}

		public virtual async Task<SkipResult> TrySkipAsync(ISkipSettings customSettings)
		{
			// Needs a timed phase with a real end time; otherwise the method returns Failed
			// without calling the strategy or saving.
			if ((state == EquipmentState.Assembling || state == EquipmentState.Repairing)
			    && (assemblyEndTime != DateTime.MinValue && assemblyEndTime != DateTime.MaxValue))
			{
				var currentSkipSettings = customSettings ?? this.SkipSettings;
				// The time left is captured before the await, so any time reduction is based on
				// the value before the skip.
				float currentSkipTimeLeft = this.TimeLeft;
				
				var result = await SkipStrategy.TrySkipAsync(currentSkipSettings, currentSkipTimeLeft, SkipContextTag);
				switch (result)
				{
					case SkipResult.Failed:
						Debug.LogWarning(SkipContextTag + " skipping not allowed!");
						return SkipResult.Failed;
					case SkipResult.Skipped:
						// The state is read again after the await to choose which completion to
						// run.
						if (state == EquipmentState.Assembling)
						{
							AssemblyComplete(true);
						}
						else
						{
							RepairComplete();
						};
						break;
					case SkipResult.GenericBooster:
					case SkipResult.TimeReduced:
						// With a SkipRatio of 0.5 and 600 s left, the total time and the end time
						// both drop by 300 s. The running coroutine sees the new end time because
						// its WaitUntil reads the data every frame.
						float reduceTime = currentSkipSettings.SkipRatio * currentSkipTimeLeft;
						data.assemblyTotalTime -= reduceTime;
						data.assemblyEndTime -= TimeSpan.FromSeconds(reduceTime);
						break;
				}
				
				// Every outcome other than Failed is saved immediately.
				SaveRequested.Dispatch(SaveType.OnThisFrame);
				return result;
			}

			return SkipResult.Failed;
		}

		public virtual bool RepairEquipmentRequest(ItemPrice repairCost, int repairResourcesAvailable, float timeSeconds, bool repairInThisFrame = false)
		{
			// Only the first resource of the price is considered; First throws if the price has
			// none.
			var resource = repairCost.Resources.First();
			// Nothing is charged unless the equipment is broken. The given cost is charged when
			// its amount is 0 or less, or when the stock covers it; otherwise a FitBucks price
			// from CurrencyExchange for that resource type is charged.
			if (isBroken
			    && PlayerProfile.SpendMoney(
				    resource.Amount <= 0 ||
				    resource.Amount <= repairResourcesAvailable
					    ? repairCost
					    : new ItemPrice(CurrencyExchange.PriceInFitbucks(resource.Type).Of<FitBucks>(), 0)
					, new SpendingInfo("Repair", data.estateType.locNameId)))
			{
				data.assemblyTotalTime = timeSeconds;
				data.assemblyEndTime = DateTime.UtcNow + TimeSpan.FromSeconds(timeSeconds);

				// The coroutine can start before the state becomes Repairing because its first
				// step yields a frame.
				currentJob = RepairJob();
				Coroutiner.StartCoroutine(currentJob);

				ChangeState(EquipmentState.Repairing);

				// Completes the repair at once; RepairComplete also stops the coroutine that was
				// just started.
				if (repairInThisFrame)
				{
					RepairComplete();
				}

				return true;
			}

			return false;
		}

		public virtual void ConfirmAssemblyComplete()
		{
			// Confirmation is accepted only from AssemblyComplete and moves the equipment to Idle.
			if (data.state == EquipmentState.AssemblyComplete)
			{
				ChangeState(EquipmentState.Idle);
				StaticEvent<EquipmentAssemblyCompleteConfirmedEvent.Delegate, Equipment>.Send(this);
			}
			else
			{
				Debug.LogWarning($"Wrong state ({data.state}) for equipment #{id}" +
				                 $" (Estate type id: {data.estateType.id}), when trying to complete assembly.");
			}
		}

		public virtual bool UnlockRequest()
		{
			if (isLocked)
			{
				// Unlocking reuses the assembly timing; the unlocking event fires after the state
				// becomes Assembling.
				StartAssembly(
					() => StaticEvent<EquipmentStartUnlockingEvent.Delegate, Equipment>.Send(this));
				return true;
			}

			return false;
		}

		public void Upgrade()
		{
			// The level has no cap and the state is not checked here.
			data.upgradeLevel++;
		
			SaveRequested.Dispatch(SaveType.OnThisFrame);
			StaticEvent<EquipmentUpgradedEvent.Delegate, Equipment, int>.Send(this, upgradeLevel);
		}

		public bool SchedulePendingExercise(bool ignoreState = false)
		{
			// ignoreState forces WorkPending from any state.
			if (data.state == EquipmentState.Idle || ignoreState)
			{
				ChangeState(EquipmentState.WorkPending);
				StaticEvent<EquipmentStartPendingExerciseEvent.Delegate, Equipment>.Send(this);
				return true;
			}

			return false;
		}
		
		public bool StartPendingExercise(Logic.Persons.Person person, float speed, Exercise exercise)
		{
			return StartPendingExercise(person.id, exercise, speed);
		}

		/// <summary>
		/// Does not check the state and always returns true. The occupant and the exercise are
		/// stored before the start event, which carries the exercise's sub-animation and the speed.
		/// </summary>
		public bool StartPendingExercise(int personId, Exercise exercise, float speed)
		{
			data.occupantCharacterId = personId;
			ChangeState(EquipmentState.Working);
	
			currentExercise = exercise;
			StaticEvent<EquipmentStartExerciseEvent.Delegate, Equipment, int, float>.Send(this, exercise.equipmentSubAnimation, speed);
			return true;
		}

		public bool SwitchExercise(Exercise newExercise, float speed)
		{
			// Only events are sent. currentExercise is left unchanged, so EndExercise still
			// charges health by the tier of the exercise given to StartPendingExercise.
			if (data.state == EquipmentState.WorkPending)
			{
				StaticEvent<EquipmentSwitchPendingExerciseEvent.Delegate, Equipment>.Send(this);
				return true;
			}

			if (data.state == EquipmentState.Working)
			{
				StaticEvent<EquipmentSwitchExerciseEvent.Delegate, Equipment, int, float>.Send(this, newExercise.equipmentSubAnimation, speed);
				return true;
			}

			return false;
		}

		public bool EndExercise()
		{
			// Accepts a running exercise, or a pending one when the game has not started yet.
			if (data.state == EquipmentState.Working || 
			    state == EquipmentState.WorkPending && !Game.HasStarted)
			{
				ChangeState(EquipmentState.Working);
				data.occupantCharacterId = PersonData.InvalidId;
			
				// Only items of the Equipment subtype lose health.
				if (data.estateType.itemType == EstateType.Subtype.Equipment)
				{
					var tier = data.estateType.GetExerciseTier(currentExercise);	
					var equipmentsUseHPCosts = EquipmentManager.useHPCosts;
					if (equipmentsUseHPCosts.Length == 0)
					{
						Debug.LogErrorFormat("Missing Equipments usage HP costs in Equipment Manager!");
					}
					// A tier outside the cost table, negative tiers included, removes no health.
					if (tier >= 0 && tier < equipmentsUseHPCosts.Length)
					{
						EquipmentUseHPCosts useHPCost = equipmentsUseHPCosts[tier];
						if (useHPCost.minHPCost >= useHPCost.maxHPCost)
						{
							data.health -= useHPCost.minHPCost;
						}
						else if (useHPCost.minHPCost < useHPCost.maxHPCost)
						{
							// UnityEngine's integer Random.Range excludes its maximum, hence the
							// +1. With min 2 and max 5 the cost is 2 to 5.
							data.health -= Random.Range(useHPCost.minHPCost, useHPCost.maxHPCost + 1);
						}
					}
				}
			
				currentExercise = null;
				// Health is clamped at 0 and the equipment breaks; for example, health 3 with a
				// cost of 5 ends at 0 and Broken.
				if (data.health <= 0)
				{
					data.health = 0;
					ChangeState(EquipmentState.Broken);
				}
				else
				{
					ChangeState(EquipmentState.Idle);
				}
				StaticEvent<EquipmentEndExerciseEvent.Delegate, Equipment>.Send(this);
				return true;
			}

			return false;
		}

		public bool CancelPendingExercise()
		{
			if (data.state == EquipmentState.WorkPending)
			{
				ChangeState(EquipmentState.Idle);
				StaticEvent<EquipmentCancelPendingExerciseEvent.Delegate, Equipment>.Send(this);
				return true;
			}

			return false;
		}

		public void AbortExercise()
		{
			// Frees the equipment with no health cost and no event of its own.
			if (data.state == EquipmentState.WorkPending || data.state == EquipmentState.Working)
			{
				data.occupantCharacterId = PersonData.InvalidId;
				ChangeState(EquipmentState.Idle);
			}
		}

		public void OnHelpRequested()
		{
			ChangeState(EquipmentState.BrokenHelpRequested);
		}

		public void OnFixedByFriend(EquipmentFixedMessage fixedMessage)
		{
			LatestFixedMessage = fixedMessage;
			// Forced, so the save and the events still fire when the equipment is already in
			// BrokenHelpReceived, as with a second fix message.
			ChangeState(EquipmentState.BrokenHelpReceived, true);
		}

		public void ConfirmFixing()
		{
			// RepairComplete accepts BrokenHelpReceived, so this restores health without a timed
			// repair.
			RepairComplete();
		}
		
		protected void ChangeState(EquipmentState newState, bool force = false)
		{
			// Setting the same state again does nothing unless force is set.
			if (!force && state == newState)
			{
				return;
			}
			
			var oldState = state;
			data.state = newState;
			
			SaveRequested.Dispatch(SaveType.OnThisFrame);
			if (state == EquipmentState.Broken)
			{
				// The broken-equipment count includes this equipment, because data.state is
				// already updated.
				Analytics.GameEvent("EqBreak",
					new GameEventParam("equipmentName", estateType.locNameId),
					new GameEventParam("Level", PlayerProfile.level),
					new GameEventParam("Repairs in storage", EquipmentManager.repairResourcesAvailable),
					new GameEventParam("Already broken equipment in gym",
						EquipmentManager.Equipments.Count(t => t.Value.state == EquipmentState.Broken)));

				StaticEvent<EquipmentRepairRequiredEvent.Delegate, Equipment>.Send(this);
			}
			else if (state == EquipmentState.Repairing)
			{
				Analytics.GameEvent("StartRepair",
					new GameEventParam("equipmentName", estateType.locNameId),
					new GameEventParam("Level", PlayerProfile.level),
					new GameEventParam("Repairs in storage", EquipmentManager.repairResourcesAvailable));

				StaticEvent<EquipmentStartRepairEvent.Delegate, Equipment>.Send(this);
			}

			// Listeners get both events; the injected signal receives only the old state.
			StaticEvent<EquipmentStateChangedEvent.Delegate, Equipment, EquipmentState, EquipmentState>.Send(this, oldState, newState);
			EquipmentStateChanged.Dispatch(this, oldState);
		}

		//---------------------------------------------------------------------
		// PRIVATE METHODS
		//---------------------------------------------------------------------
		IEnumerator AssemblyJob()
		{
			// The first yield postpones completion by at least one frame, so it never happens
			// within the call that started the job. The end time is read again every frame, so
			// skips shorten the wait.
			yield return null;
			if (!Game.HasStarted)
			{
				yield return new WaitUntil(() => Game.HasStarted);
			}
			yield return new WaitUntil(() => DateTime.UtcNow >= data.assemblyEndTime);

			// Cleared first so that AssemblyComplete does not stop the coroutine that is calling
			// it.
			currentJob = null;
			AssemblyComplete(false);
		}

		IEnumerator RepairJob()
		{
			yield return null;
			if (!Game.HasStarted)
			{
				yield return new WaitUntil(() => Game.HasStarted);
			}
			yield return new WaitUntil(() => DateTime.UtcNow >= data.assemblyEndTime);
			
			currentJob = null;
			RepairComplete();
		}
		
		void StartAssembly(System.Action intermediateDelegate)
		{
			data.assemblyTotalTime = (float) data.estateType.assemblyTime.TotalSeconds;
			data.assemblyEndTime = DateTime.UtcNow + data.estateType.assemblyTime;
			ChangeState(EquipmentState.Assembling);

			intermediateDelegate?.Invoke();

			// An assembly time of zero or less starts no coroutine. Listeners then get the start
			// event and the completion in the same call.
			if (data.estateType.assemblyTime > TimeSpan.Zero)
			{
				currentJob = AssemblyJob();
				Coroutiner.StartCoroutine(currentJob);
			}
		
			StaticEvent<EquipmentAssemblyStartEvent.Delegate, Equipment>.Send(this);

			if (data.estateType.assemblyTime <= TimeSpan.Zero)
			{
				AssemblyComplete(false);
			}
		}

		void AssemblyComplete(bool skipped)
		{
			// Ignored outside Assembling, so a second completion from the coroutine or a skip does
			// nothing.
			if (data.state != EquipmentState.Assembling)
			{
				return;
			}
			
			data.assemblyTotalTime = 0;
			// A MinValue end time disables SkipMode and marks the timed phase as finished for
			// OnPostLoad.
			data.assemblyEndTime = DateTime.MinValue;

			if (currentJob != null)
			{
				Coroutiner.StopCoroutine(currentJob);
				currentJob = null;
			}

			ChangeState(EquipmentState.AssemblyComplete);

			StaticEvent<EquipmentAssemblyCompleteEvent.Delegate, Equipment, bool>.Send(this, skipped);
		}

		void RepairComplete()
		{
			// Only a timed repair or a friend's fix can complete a repair.
			if (data.state != EquipmentState.Repairing && data.state != EquipmentState.BrokenHelpReceived)
			{
				return;
			}
			
			var equipmentManager = EquipmentManager;

			int minHP = equipmentManager.minHP;
			int maxHP = equipmentManager.maxHP;
			// Equal bounds give maxHP, and min below max gives a random value from min to max
			// inclusive, such as 80 to 100. Inverted bounds fall back to initialHP.
			if (minHP == maxHP)
			{
				data.health = maxHP;
			}
			else if (minHP < maxHP)
			{
				data.health = Random.Range(minHP, maxHP + 1);
			}
			else
			{
				data.health = equipmentManager.initialHP;
			}

			data.assemblyTotalTime = 0;
			data.assemblyEndTime = DateTime.MinValue;

			if (currentJob != null)
			{
				Coroutiner.StopCoroutine(currentJob);
				currentJob = null;
			}

			ChangeState(EquipmentState.Idle);
			
			StaticEvent<EquipmentEndRepairEvent.Delegate, Equipment>.Send(this);
		}
	}
}
