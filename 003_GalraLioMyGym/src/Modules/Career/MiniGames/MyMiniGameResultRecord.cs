/*
 * A result record variant whose IsMy is always true.
 */
using UnityWeld.Binding;

namespace GalraLio.MyGym.Modules.Career.MiniGames
{
    [Binding]
    public class MyMiniGameResultRecord : MiniGameResultRecord
    {
        public override bool IsMy => true;
    }
}
