// Stand-in for UnityWeld (UnityWeld.Binding): the two-way property binding that keeps a view component's value
// and a view model's property the same (a tab control's index and the view model's tab), the one-way binding that
// shows a view model's property in a view component, with the adapters that convert the value on its way.
using System;
using INotifyPropertyChanged = System.ComponentModel.INotifyPropertyChanged;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace UnityWeld.Binding
{
    /// <summary>Converts a bound value between the view's and the view model's form.</summary>
    public interface IAdapter
    {
        object Convert(object valueIn);
    }

    /// <summary>A toggle group's one-based index (0: none on) as a zero-based tab (-1: none), and back.</summary>
    public class OneBasedToZeroBasedIndexAdapter : IAdapter
    {
        public object Convert(object valueIn) => System.Convert.ToInt32(valueIn) - 1;
    }

    /// <summary>The way back of <see cref="OneBasedToZeroBasedIndexAdapter"/>.</summary>
    public class ZeroBasedToOneBasedIndexAdapter : IAdapter
    {
        public object Convert(object valueIn) => System.Convert.ToInt32(valueIn) + 1;
    }

    /// <summary>
    /// viewModelPropertyName is "Full.ViewModel.Type.Property" (the view model is the component of that type on this
    /// object or its parents); viewPropertyName "Full.Component.Type.member" is the view's value, read when the view's
    /// event viewEventName ("Full.Component.Type.eventMember", a UnityEvent) fires and written into the view model
    /// (through viewAdapterTypeName, if set); a change of the view model's property (PropertyChanged) is written into
    /// the view's value (through viewModelAdapterTypeName, if set) when the view can take it.
    /// </summary>
    public class TwoWayPropertyBinding : MonoBehaviour
    {
        [SerializeField] private string viewModelPropertyName;
        [SerializeField] private string viewEventName;
        [SerializeField] private string viewPropertyName;
        [SerializeField] private string viewAdapterTypeName;
        [SerializeField] private string viewModelAdapterTypeName;

        private void Start()
        {
            var split = viewModelPropertyName.LastIndexOf('.');
            var viewModel = GetComponentsInParent<MonoBehaviour>().FirstOrDefault(m => m.GetType().FullName == viewModelPropertyName.Substring(0, split));
            var property = viewModel?.GetType().GetProperty(viewModelPropertyName.Substring(split + 1));
            var view = Member(viewPropertyName, out var viewMember);
            var unityEvent = Member(viewEventName, out var eventMember) is Component source ? Value(source, eventMember) as UnityEventBase : null;
            if (property == null || view == null || unityEvent == null)
            {
                Debug.LogError($"TwoWayPropertyBinding on {name}: cannot bind {viewEventName}/{viewPropertyName} to {viewModelPropertyName}");
                return;
            }
            var toModel = Adapter(viewAdapterTypeName);
            var toView = Adapter(viewModelAdapterTypeName);
            Action update = () =>
            {
                var value = Value(view, viewMember);
                property.SetValue(viewModel, System.Convert.ChangeType(toModel != null ? toModel.Convert(value) : value, property.PropertyType));
            };
            var args = unityEvent.GetType().BaseType.IsGenericType ? unityEvent.GetType().BaseType.GetGenericArguments() : Type.EmptyTypes;
            var listen = GetType().GetMethods(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Single(m => m.Name == nameof(Listen) && m.GetGenericArguments().Length == args.Length);
            (args.Length > 0 ? listen.MakeGenericMethod(args) : listen).Invoke(null, new object[] { unityEvent, update });
            Action show = () =>
            {
                var value = property.GetValue(viewModel);
                SetValue(view, viewMember, toView != null ? toView.Convert(value) : value);
            };
            if (viewModel is INotifyPropertyChanged changing)
                changing.PropertyChanged += (sender, e) => { if (e.PropertyName == property.Name) show(); };
            show();
        }

        private static void Listen(UnityEvent unityEvent, Action update) => unityEvent.AddListener(() => update());
        private static void Listen<T>(UnityEvent<T> unityEvent, Action update) => unityEvent.AddListener(_ => update());

        private Component Member(string fullName, out string member)
        {
            var split = fullName.LastIndexOf('.');
            member = fullName.Substring(split + 1);
            var type = fullName.Substring(0, split);
            return GetComponents<Component>().FirstOrDefault(c => c.GetType().FullName == type);
        }

        private static object Value(Component view, string member)
            => view.GetType().GetProperty(member) is { } p ? p.GetValue(view) : view.GetType().GetField(member)?.GetValue(view);

        /// <summary>
        /// Writes the view's value; a value the view sets only itself (no public setter, as a toggle group's index) is
        /// handed to the view's one public method that takes just such a value (the control sets itself up from it).
        /// </summary>
        internal static void SetValue(Component view, string member, object value)
        {
            var p = view.GetType().GetProperty(member);
            var f = p == null ? view.GetType().GetField(member) : null;
            var type = p?.PropertyType ?? f?.FieldType;
            if (type == null || value == null) return;
            value = System.Convert.ChangeType(value, type);
            if (p?.SetMethod?.IsPublic == true) p.SetValue(view, value);
            else if (f != null) f.SetValue(view, value);
            else view.GetType().GetMethods().SingleOrDefault(m => m.DeclaringType == view.GetType() && m.ReturnType == typeof(void) && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == type)?.Invoke(view, new[] { value });
        }

        internal static IAdapter Adapter(string typeName)
            => string.IsNullOrEmpty(typeName) ? null : (IAdapter)Activator.CreateInstance(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).First(t => t != null));
    }

    /// <summary>A flag turned over (a lock shown as a control that cannot be used).</summary>
    public class InvertedBoolAdapter : IAdapter
    {
        public object Convert(object valueIn) => !System.Convert.ToBoolean(valueIn);
    }

    /// <summary>
    /// viewModelPropertyName "Full.ViewModel.Type.Property" (the view model is the component of that type on this object
    /// or its parents, or a template's element) is written into viewPropertyName "Full.Component.Type.member" of a
    /// component on this object (through viewModelAdapterTypeName, if set) when the binding awakes and at each change
    /// of the property.
    /// </summary>
    public class OneWayPropertyBinding : MonoBehaviour
    {
        [SerializeField] private string viewModelPropertyName;
        [SerializeField] private string viewPropertyName;
        [SerializeField] private string viewModelAdapterTypeName;

        private void Awake()
        {
            var split = viewModelPropertyName.LastIndexOf('.');
            var viewModel = Template.FindViewModel(this, viewModelPropertyName.Substring(0, split));
            var property = viewModel?.GetType().GetProperty(viewModelPropertyName.Substring(split + 1));
            var viewSplit = viewPropertyName.LastIndexOf('.');
            var view = GetComponents<Component>().FirstOrDefault(c => c.GetType().FullName == viewPropertyName.Substring(0, viewSplit));
            if (property == null || view == null)
            {
                Debug.LogError($"OneWayPropertyBinding on {name}: cannot bind {viewModelPropertyName} to {viewPropertyName}");
                return;
            }
            var toView = TwoWayPropertyBinding.Adapter(viewModelAdapterTypeName);
            Action show = () =>
            {
                var value = property.GetValue(viewModel);
                TwoWayPropertyBinding.SetValue(view, viewPropertyName.Substring(viewSplit + 1), toView != null ? toView.Convert(value) : value);
            };
            if (viewModel is INotifyPropertyChanged changing)
                changing.PropertyChanged += (sender, e) => { if (e.PropertyName == property.Name) show(); };
            show();
        }
    }
}
