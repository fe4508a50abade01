/*
 * Tracks one current selection per registered selectable type, using a per-type null object as the
 * nothing-selected value. Select and the Deselect overloads swap the stored entry and then,
 * through ChangeSelectionFromTo, dispatch the SelectableSelectionChanged signal and call
 * OnChangeSelection on the old entry with false and the new one with true. AddSelectorType must
 * run for each type before any other call touches it, since lookups use the dictionary indexer and
 * throw KeyNotFoundException for unknown types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.CoreInteraction {
    
    public class Selector : ISelector, ISelectorConfigurator
    {
        private Dictionary<ISelectableType, ISelectable> selectedObjects = new Dictionary<ISelectableType, ISelectable>();
        /// <summary>
        /// Placeholder stored for each type when nothing is selected; may be null.
        /// </summary>
        private Dictionary<ISelectableType,ISelectable> nullObjects = new Dictionary<ISelectableType, ISelectable>();
        
        [Inject]
        public SelectableSelectionChanged SelectableSelectionChanged { get; set; }
        
        /// <summary>
        /// Blocks Select and silences notifications; Deselect still rewrites entries while it is
        /// set.
        /// </summary>
        private bool selectionForbidden;

        public void Select(ISelectable selectable)
        {
            if(IsSelected(selectable) || selectionForbidden)
            {
                return;
            }
            
            var currentSelection = selectedObjects[selectable.Type];
            selectedObjects[selectable.Type] = selectable;
            
            ChangeSelectionFromTo(currentSelection, selectable);
        }

        public void Deselect(ISelectable selectable)
        {
            if(IsSelected(selectable) == false)
            {
                return;
            }
            
            var currentSelection = selectedObjects[selectable.Type];
            var nullObject = nullObjects[selectable.Type];
            
            
            selectedObjects[selectable.Type] = nullObject;
            ChangeSelectionFromTo(currentSelection, nullObject);
        }

        public void Deselect(ISelectableType type)
        {
            var currentSelection = selectedObjects[type];
            if(IsNull(currentSelection))
            {
                return;
            }
            selectedObjects[type] = nullObjects[type];
            var nullObject = nullObjects[type];
            ChangeSelectionFromTo(currentSelection, nullObject);
        }

        public void DeselectAll()
        {
            // Copies the values first because Deselect rewrites dictionary entries during the
            // loop.
            foreach(ISelectable selectable in selectedObjects.Values.ToList())
            {
                if(selectable != null)
                    Deselect(selectable);
            }
        }

        /// <summary>
        /// Returns the first entry of type T in dictionary order; a null object that is a T also
        /// matches.
        /// </summary>
        public T GetSelected<T>() where T : class,ISelectable
        {
            return selectedObjects
                .Values
                .FirstOrDefault(
                    selectable => selectable is T
                    ) as T;
        }

        public ISelectable GetSelectedObjectOf(ISelectableType type)
        {
            return selectedObjects[type];
        }

        public void AllowSelection()
        {
            selectionForbidden = false;
        }

        public void ForbidSelection()
        {
            // Deselect first: once the flag is set ChangeSelectionFromTo returns early and no
            // deselection would be announced.
            DeselectAll();
            selectionForbidden = true;
        }

        public bool HasAnythingSelected
        {
            get
            {
                return selectedObjects.Values.Any(selectable => !IsNull(selectable));
            }
        }

        public bool IsSelected(ISelectable selectable)
        {
            if(selectable == null)
            {
                throw new ArgumentNullException(nameof(selectable));
            }
            return selectable.Equals(selectedObjects[selectable.Type]);
        }
        
        public void AddSelectorType(ISelectableType type, ISelectable nullObject = null)
        {
            // Add throws ArgumentException if a type is registered twice.
            selectedObjects.Add(type, nullObject);
            nullObjects.Add(type, nullObject);
        }
        
        private void ChangeSelectionFromTo(ISelectable currentSelection, ISelectable selectable)
        {
            if(selectionForbidden)
            {
                return;
            }
            
            // The old selection is announced before the new one; currentSelection may be null when
            // the type's null object is null.
            SelectableSelectionChanged.Dispatch(currentSelection,false);
            currentSelection?.OnChangeSelection(false);

            SelectableSelectionChanged.Dispatch(selectable, true);
            selectable?.OnChangeSelection(true);
        }


        private bool IsNull(ISelectable selectable)
        {
            return selectable == null || selectable.Equals(nullObjects[selectable.Type]);
        }

        public bool IsSelected(ISelectableType selectableType)
        {
            // A null type returns false before either dictionary is read; object.Equals treats two
            // nulls as equal, so a null null object counts as nothing selected.
            return (selectableType != null)
                && !object.Equals(selectedObjects[selectableType], nullObjects[selectableType]);
        }
    }
}
