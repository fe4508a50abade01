/*
 * PlayMaker state action that injects its own dependencies when the state is entered. It finds the
 * "Game Context" GameObject, gets its IBinderProvider component and injects into this action
 * through that binder. Subclasses get their [Inject] members filled before their own OnEnter
 * logic, provided they call base.OnEnter first.
 */
using HutongGames.PlayMaker;
using System;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.PlayMaker
{
    public class InjectableFsmStateAction : FsmStateAction
    {
        public override void OnEnter()
        {
            IBinderProvider binderProvider = GameObject.Find("Game Context").GetComponent<IBinderProvider>();

            if(binderProvider == null)
            {
                // Thrown when the context object has no IBinderProvider component, so a missing
                // injection setup stops the FSM action.
                throw new Exception("Can not find Game Context for performing bindings");
            }

            binderProvider.Binder.injector.Inject(this, false);
        }
    }
}
