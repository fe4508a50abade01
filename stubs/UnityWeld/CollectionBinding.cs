// Stand-in for UnityWeld (UnityWeld.Binding): the collection binding that shows a view model's list as
// one copy of a template per element, each copy holding its element as view model (see Template); a new list set
// by the view model (PropertyChanged) is bound in place of the old one.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using UnityEngine;

namespace UnityWeld.Binding
{
    /// <summary>
    /// viewModelPropertyName is "Full.ViewModel.Type.Property" (an IEnumerable, watched when it notifies
    /// changes); the view model is the component of that type on this object or its parents. templatesRoot
    /// holds the (inactive) template; the copies, named template name + index, become children of this object.
    /// </summary>
    public class CollectionBinding : MonoBehaviour
    {
        [SerializeField] private string viewModelPropertyName;
        [SerializeField] private GameObject templatesRoot;
        private readonly List<GameObject> copies = new List<GameObject>();
        private IEnumerable items;

        private void Start()
        {
            var split = viewModelPropertyName.LastIndexOf('.');
            var viewModel = GetComponentsInParent<MonoBehaviour>().FirstOrDefault(m => m.GetType().FullName == viewModelPropertyName.Substring(0, split));
            var property = viewModelPropertyName.Substring(split + 1);
            if (!Bind(viewModel, property)) return;
            // A view model that sets a new list in place of the old one is followed to it.
            if (viewModel is INotifyPropertyChanged changing)
                changing.PropertyChanged += (sender, args) => { if (args.PropertyName == property) Bind(viewModel, property); };
        }

        private bool Bind(object viewModel, string property)
        {
            items = viewModel?.GetType().GetProperty(property)?.GetValue(viewModel) as IEnumerable;
            if (items == null || templatesRoot == null)
            {
                Debug.LogError($"CollectionBinding on {name}: cannot bind {viewModelPropertyName}");
                return false;
            }
            var bound = items;
            if (items is INotifyCollectionChanged notifying) notifying.CollectionChanged += (sender, args) => { if (items == bound) Rebuild(); };
            Rebuild();
            return true;
        }

        private void Rebuild()
        {
            foreach (var copy in copies) Destroy(copy);
            copies.Clear();
            var template = templatesRoot.GetComponentInChildren<Template>(true);
            var index = 0;
            foreach (var item in items)
            {
                var copy = Instantiate(template.gameObject, transform);
                copy.name = template.name + index++;
                copy.GetComponent<Template>().InitChildBindings(item);
                copy.SetActive(true);
                copies.Add(copy);
            }
        }
    }
}
