/*
 * Scene view of a lootbox that the player taps. InitWith binds the lootbox and picks the texture
 * matching its type, while SetIsReadyToCollect and RotateAndOpen drive animator parameters.
 * TryCollect plays a tap animation until the box is ready, then runs BeforeOpeningAction once,
 * moves the view under the GUI root and requests the opening window, passing itself as the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Rewards.Lootboxes.Windows;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using strange.extensions.mediation.impl;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes
{
    public class LootboxView : strange.extensions.mediation.impl.View
    {
        private const string AnimatorIdleStateName = "isIdleActive";
        private const string AnimatorOpenStateName = "isAtOpenState";
        private const string AnimatorTapTriggerName = "tap";

        public System.Action BeforeOpeningAction;
        
        [SerializeField, EditorAssigned]
        private List<TypedTexture> textures;

        private Animator _presentAnimator;

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
        
        public Lootbox Lootbox { get; private set; }
        protected SkinnedMeshRenderer SkinnedMeshRenderer { get; private set; }

        protected bool IsReadyToCollect { get; private set; }
        protected bool IsOpening { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            // Awake must run before InitWith, which uses the renderer found here.
            _presentAnimator = GetComponentInChildren<Animator>();
            SkinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        }

        public virtual void InitWith(Lootbox lootbox)
        {
            Lootbox = lootbox;
            // First throws if no texture entry has the lootbox's type, so textures needs one entry
            // for each type in use.
            SkinnedMeshRenderer.material.mainTexture = textures.First(texture => texture.Type == Lootbox.Type).Texture;
        }

        public virtual void SetIsReadyToCollect(bool value)
        {
            IsReadyToCollect = true;
            _presentAnimator.SetBool(AnimatorIdleStateName, value);
        }

        public virtual void RotateAndOpen()
        {
            _presentAnimator.SetBool(AnimatorOpenStateName, true);
        }
        
        [UsedImplicitly]
        public virtual void TryCollect()
        {
            if (!IsReadyToCollect)
            {
                _presentAnimator.SetTrigger(AnimatorTapTriggerName);
                return;
            }

            // IsOpening is only ever set to true, so every tap after the first collect does
            // nothing.
            if (IsOpening)
            {
                return;
            }
            
            // Runs before the window request, so listeners see the view still in its original
            // place.
            BeforeOpeningAction?.Invoke();
            
            IsOpening = true;
            var guiRoot = GetComponentInParent<GUIRoot>();
            // The view leaves its current parent for the GUI root; the opening window's view model
            // later reparents it under itself.
            transform.SetParent(guiRoot.transform);
            WindowWithOptionsRequest.Dispatch(new LootboxOpeningWindowType(), new LootboxOpeningWindowOptions
            {
                View = this
            });
        }
        
        [Serializable]
        public class TypedTexture
        {
            public LootboxType Type;
            public Texture Texture;
        }
    }
}
