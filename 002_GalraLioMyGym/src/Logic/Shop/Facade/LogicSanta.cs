/*
 * Exposes an injected LogicAdvertisements instance through its settable Shop property.
 */
namespace GalraLio.MyGym.Logic.Shop.Facade
{
    public class LogicSanta
    {
        [Inject]public LogicAdvertisements Shop{ get; set; }
    }
}
