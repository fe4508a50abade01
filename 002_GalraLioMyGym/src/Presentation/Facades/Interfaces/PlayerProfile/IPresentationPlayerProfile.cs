using Logic.FacadesBase;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;

namespace GalraLio.MyGym.Presentation.Facades.Interfaces.PlayerProfile
{
    /// <summary>
    /// The player profile presenter as the profile logic sees it.
    /// </summary>
    public interface IPresentationPlayerProfile : IPresenter<ILogicPlayerProfile, IPresentationPlayerProfile>
    {
    }
}
