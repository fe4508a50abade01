// Stand-in for UnityWeld (UnityWeld.Binding): the data-binding attribute, the observable list view models
// expose to collection bindings, the bindings of view events and view-model events, and the template component that carries a bound item's view model.
// View models implement System.ComponentModel.INotifyPropertyChanged themselves.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace UnityWeld.Binding
{
    /// <summary>Marks a view model class, property, method or event as visible to bindings.</summary>
    [AttributeUsage(AttributeTargets.All, Inherited = true)]
    public class BindingAttribute : Attribute { }

    /// <summary>A list that notifies bindings of every change (CollectionChanged, and PropertyChanged for Count).</summary>
    public class ObservableList<T> : ObservableCollection<T>
    {
        public ObservableList() { }
        public ObservableList(IEnumerable<T> items) : base(items) { }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items) Add(item);
        }
    }

    /// <summary>Named by a using alias in the tree; none of its members are called.</summary>
    public class Observable { }

    /// <summary>
    /// Calls a view-model method when an event of a view component fires, as a button's onClick.
    /// viewModelMethodName is "Full.ViewModel.Type.Method"; viewEventName is "Full.Component.Type.eventMember".
    /// The view model is the component of that type on this object or its parents, or the element of the template it belongs to.
    /// </summary>
    public class EventBinding : MonoBehaviour
    {
        [SerializeField] private string viewModelMethodName;
        [SerializeField] private string viewEventName;

        private void Start()
        {
            var split = viewModelMethodName.LastIndexOf('.');
            var viewModel = Template.FindViewModel(this, viewModelMethodName.Substring(0, split));
            var method = viewModel?.GetType().GetMethod(viewModelMethodName.Substring(split + 1), Type.EmptyTypes);
            var eventSplit = viewEventName.LastIndexOf('.');
            var view = GetComponents<Component>().FirstOrDefault(c => c.GetType().FullName == viewEventName.Substring(0, eventSplit));
            var member = viewEventName.Substring(eventSplit + 1);
            var unityEvent = (view?.GetType().GetProperty(member)?.GetValue(view) ?? view?.GetType().GetField(member)?.GetValue(view)) as UnityEngine.Events.UnityEvent;
            if (method == null || unityEvent == null)
            {
                Debug.LogError($"EventBinding on {name}: cannot bind {viewEventName} to {viewModelMethodName}");
                return;
            }
            unityEvent.AddListener(() => method.Invoke(viewModel, null));
        }
    }

    /// <summary>
    /// Calls a view component's method when a view-model event fires, as a card's Flip event flips the card.
    /// viewModelEventName is "Full.ViewModel.Type.Event"; viewMethodName is "Full.Component.Type.Method" (the event's
    /// parameters). The view model is found as in <see cref="EventBinding"/>.
    /// </summary>
    public class ViewModelEventBinding : MonoBehaviour
    {
        [SerializeField] private string viewModelEventName;
        [SerializeField] private string viewMethodName;

        private void Start()
        {
            var split = viewModelEventName.LastIndexOf('.');
            var viewModel = Template.FindViewModel(this, viewModelEventName.Substring(0, split));
            var modelEvent = viewModel?.GetType().GetEvent(viewModelEventName.Substring(split + 1));
            var methodSplit = viewMethodName.LastIndexOf('.');
            var view = GetComponents<Component>().FirstOrDefault(c => c.GetType().FullName == viewMethodName.Substring(0, methodSplit));
            if (modelEvent == null || view == null)
            {
                Debug.LogError($"ViewModelEventBinding on {name}: cannot bind {viewModelEventName} to {viewMethodName}");
                return;
            }
            modelEvent.AddEventHandler(viewModel, Delegate.CreateDelegate(modelEvent.EventHandlerType, view, viewMethodName.Substring(methodSplit + 1)));
        }
    }

    /// <summary>The root of a bound item created for one element of a collection; it holds that element's view model.</summary>
    public class Template : MonoBehaviour
    {
        [SerializeField] private string viewModelTypeName;
        private object viewModel;

        /// <summary>Type name of the view model this template is made for (set in the scene, else taken from the bound model).</summary>
        public string ViewModelTypeName { get => viewModelTypeName ?? viewModel?.GetType().FullName ?? string.Empty; set => viewModelTypeName = value; }

        public object GetViewModel() => viewModel;

        /// <summary>Binds the template to the view model of its collection element.</summary>
        public void InitChildBindings(object model) => viewModel = model;

        /// <summary>The view model of the given type that a binding on <paramref name="from"/> reaches: a component on it
        /// or its parents, or the element of a template it belongs to.</summary>
        internal static object FindViewModel(Component from, string typeName)
            => from.GetComponentsInParent<MonoBehaviour>().Cast<object>().Concat(from.GetComponentsInParent<Template>().Select(t => t.GetViewModel()))
                .FirstOrDefault(m => m?.GetType().FullName == typeName);
    }
}
