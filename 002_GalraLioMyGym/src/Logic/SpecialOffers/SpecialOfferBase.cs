/*
 * State machine behind a special offer. Start subscribes to triggers according to the current
 * state: while Waiting it watches the conditions, and once all of them have fired it raises
 * ActivationRequested. The owner then calls ApproveActivation, which moves the offer to Activated
 * and starts watching the Limit trigger. The limit firing makes the offer Outdated and Purchase
 * makes it Purchased, and both raise OfferComplete. Every state change also dispatches the
 * injected state-changed signal.
 */
using System;
using Newtonsoft.Json;
using strange.extensions.injector.api;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Common.Triggers;
using UnityEngine;
using GalraLio.Utils;

namespace GalraLio.MyGym.Logic.SpecialOffers
{
    public abstract class SpecialOfferBase
    {
        [Inject]
        public IInjectionBinder Binder { get; set; }

        [Inject]
        public SpecialOfferStateChanged SpecialOfferStateChanged { get; set; }

        [Inject]
        public IIapStore IapStore { get; set; }

        public abstract string Id { get; }

        public abstract OfferType Type { get; }

        public abstract string MaxVersion { get; }

        public abstract string MinVersion { get; }

        public abstract Trigger Limit { get; }

        public abstract List<Trigger> Conditions { get; }

        public SpecialOfferState State { get; private set; }

        public bool IsActive => State == SpecialOfferState.Activated;

        public bool IsSuspended => State == SpecialOfferState.Suspended;

        /// <summary>
        /// Optional bounds on the running app version: a null bound is skipped, and both bounds are
        /// inclusive, so an app version equal to MaxVersion or to MinVersion counts as available.
        /// </summary>
        public bool IsAvailableForThisBuild
        {
            get
            {
                var appVersion = new ExtendedVersion(Application.version).ToVersion();

                if (MaxVersion != null &&
                    appVersion > new ExtendedVersion(MaxVersion).ToVersion())
                {
                    return false;
                }

                if (MinVersion != null &&
                    appVersion < new ExtendedVersion(MinVersion).ToVersion())
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// The starting state decides what Start subscribes to, so an offer restored as Activated
        /// goes straight to watching its limit.
        /// </summary>
        protected SpecialOfferBase(SpecialOfferState state)
        {
            State = state;
        }

        public event Action<SpecialOfferBase> ActivationRequested;

        protected void InvokeActivationRequested()
        {
            ActivationRequested?.Invoke(this);
        }

        public event Action<SpecialOfferBase> OfferComplete;

        protected void InvokeOfferComplete()
        {
            OfferComplete?.Invoke(this);
        }

        public void ApproveActivation()
        {
            ChangeState(SpecialOfferState.Activated);
        }

        public void Suspend()
        {
        }

        public void Unsuspend()
        {
        }

        /// <summary>
        /// Purchased is not handled in OnStateChanged, so after this no new triggers are
        /// subscribed.
        /// </summary>
        public void Purchase()
        {
            Limit.Dispose();

            ChangeState(SpecialOfferState.Purchased);
            InvokeOfferComplete();
        }

        /// <summary>
        /// Must run after injection, because subscribing prepares triggers with the injected
        /// Binder; each call adds another set of handlers.
        /// </summary>
        public void Start()
        {
            OnStateChanged();
        }

        /// <summary>
        /// Only Waiting and Activated subscribe to triggers; every other state subscribes nothing.
        /// </summary>
        private void OnStateChanged()
        {
            switch (State)
            {
                case SpecialOfferState.Waiting:
                    SubscribeTo(Conditions, OnConditionTriggered);
                    break;

                case SpecialOfferState.Activated:
                    SubscribeTo(new List<Trigger> { Limit }, OnLimitExceeded);
                    break;
            }
        }

        /// <summary>
        /// State is set before OnStateChanged so the switch sees the new value, and the signal is
        /// dispatched only after the new subscriptions are in place.
        /// </summary>
        private void ChangeState(SpecialOfferState state)
        {
            State = state;
            OnStateChanged();

            SpecialOfferStateChanged.Dispatch(this, State);
        }

        /// <summary>
        /// Runs on every condition firing, but acts only when all conditions report HasTriggered.
        /// For example, with conditions A and B, A firing alone does nothing; once B also fires,
        /// both are disposed and unsubscribed and activation is requested.
        /// </summary>
        private void OnConditionTriggered()
        {
            if (Conditions.All(trigger => trigger.HasTriggered))
            {
                foreach (var trigger in Conditions)
                {
                    trigger.Dispose();
                    trigger.Triggered -= OnConditionTriggered;
                }

                InvokeActivationRequested();
            }
        }

        /// <summary>
        /// The limit is disposed and unsubscribed before the move to Outdated, so it reaches this
        /// handler only once.
        /// </summary>
        private void OnLimitExceeded()
        {
            Limit.Dispose();
            Limit.Triggered -= OnLimitExceeded;

            ChangeState(SpecialOfferState.Outdated);
            InvokeOfferComplete();
        }

        /// <summary>
        /// Every trigger is prepared and hooked before any is checked, so a Check that fires at
        /// once finds all handlers already attached.
        /// </summary>
        private void SubscribeTo(List<Trigger> triggers, Action onTriggered)
        {
            foreach (var trigger in triggers)
            {
                trigger.Prepare(Binder);
                trigger.Triggered += onTriggered;
            }

            triggers.ForEach(trigger => trigger.Check());
        }

        /// <summary>
        /// Resets triggers rather than disposing them and leaves event subscriptions as they are;
        /// owners detach their own handlers.
        /// </summary>
        public void Dispose()
        {
            foreach (var trigger in Conditions)
            {
                trigger.Reset();
            }

            Limit.Reset();
        }
    }

    /// <summary>
    /// Reward bundle of an offer in JSON: coin and buck amounts plus counts keyed by storable type.
    /// </summary>
    public class SpecialOfferContent
    {
        [JsonProperty("coins")] public int Coins { get; set; }
        [JsonProperty("bucks")] public int Bucks { get; set; }
        [JsonProperty("resources")] public IDictionary<Storables.StorableType, int> Resources { get; set; }
    }
}
