/*
 * Diagnostic view model that checks at startup whether the property-change weaving used by the
 * UnityWeld bindings was applied to this assembly. It logs whether any type name contains the
 * marker string "ProcessedByFody". It then shows its first child, subscribes to its own
 * PropertyChanged event through reflection, sets DoesBindingWorksCorrectly to true and logs an
 * error if no notification arrived.
 */
using System.ComponentModel;
using UnityEngine;
using UnityWeld.Binding;
using System.Reflection;
using System.Linq;

namespace GalraLio.MyGym.View.UI {
	[Binding]
    public class TestViewModel : MonoBehaviour, INotifyPropertyChanged {

        private bool doesBindingWorksCorrectly;

        public event PropertyChangedEventHandler PropertyChanged;

        [Binding]
        public bool DoesBindingWorksCorrectly {
            set {
                // Setting the same value raises no event; the field starts false, so the first
                // assignment of true in Start does notify.
                if (doesBindingWorksCorrectly == value) {
                    return;
                }

                doesBindingWorksCorrectly = value;
                OnPropertyChanged("DoesBindingWorksCorrectly");
            }

            get { return doesBindingWorksCorrectly; }
        }

        private void Start() {

            // Only the executing assembly is scanned, so the marker type must have been added to
            // this assembly.
            var types = Assembly.GetExecutingAssembly().GetTypes();
            var notNullTypes = types.Where((type) => {
                return type != null;
            });
            var containingString = notNullTypes.Where((type) => {
                return type.FullName.Contains("ProcessedByFody");
            });


            if (containingString.Any()) {
                Debug.Log("Fody checker: Type flag is set");
            } else {
                Debug.LogError("Fody checker: Type flag is NOT set");
            }


            // Needs at least one child; GetChild(0) throws when there are none.
            transform.GetChild(0).gameObject.SetActive(true);

            var changedLocally = false;
            // The handler runs inside the setter call, through OnPropertyChanged, so
            // changedLocally is already decided when it is checked right after the assignment.
            GetType().GetEvent("PropertyChanged").AddEventHandler(this, new PropertyChangedEventHandler(
                (object evSender, PropertyChangedEventArgs args) => {
                    if (args.PropertyName == "DoesBindingWorksCorrectly") {
                        changedLocally = true;
                    }
                    return;
                }
            ));

            DoesBindingWorksCorrectly = true;

            if (!changedLocally) {
                Debug.LogError("Fody didn't work well on this build. Nothing will work nice. Please rebuild the project. Just change some script a little and recompile. Soryan about this.");
            }
        }

        public virtual void OnPropertyChanged(string propertyName) {
            // The delegate is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            var handler = PropertyChanged;

            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
