using System.ComponentModel;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Presentation.Facades.Interfaces.PlayerProfile;

namespace GalraLio.MyGym.Logic.PlayerProfile.Facade
{
    /// <summary>
    /// The profile logic as its presenter and the views see it: the whole profile, with change
    /// notices for binding.
    /// </summary>
    public interface ILogicPlayerProfile : ILogic<ILogicPlayerProfile, IPresentationPlayerProfile>, IPlayerProfileManager, INotifyPropertyChanged
    {
        int experience { get; }
        ExperienceLevels expLevels { get; }
        Cost levelUpReward { get; }
        bool alreadyRateUs { get; set; }
        void GiveLevelUpReward();
        void GiveMultiplierLevelUpReward();
    }
}
