using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.Actors.Events
{
    /// <summary>
    /// Events sent to an equipment actor (and on to its delivery impostor) through the event
    /// system.
    /// </summary>
    public interface IEquipmentActorEvents : IEventSystemHandler
    {
        void OnAssemblyStarted();
        void OnAssemblyComplete();
        void OnAssemblyCompleteConfirmed();
        void OnUpgraded(UpgradeEventData eventData);
    }

    /// <summary>
    /// Carries the level an equipment was upgraded to.
    /// </summary>
    public class UpgradeEventData : BaseEventData
    {
        public readonly int upgradeLevel;

        public UpgradeEventData(int upgradeLevel) : base(EventSystem.current)
        {
            this.upgradeLevel = upgradeLevel;
        }
    }
}
