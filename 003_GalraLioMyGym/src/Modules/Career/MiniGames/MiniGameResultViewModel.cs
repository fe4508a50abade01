/*
 * Window view model for the mini-game result screen. It fills a bound careerist panel, the
 * standings list sorted by place, the XP text and a no-lootbox flag from the window options. It
 * also relays the finish-without-rewards signal.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Career.Views.UI;
using GalraLio.MyGym.Persons;
using GalraLio.MyGym.View.UI.Windows.General;
using strange.extensions.signal.impl;
using UnityWeld.Binding;
using Debug = UnityEngine.Debug;

namespace GalraLio.MyGym.Modules.Career.MiniGames
{
    [Binding]
    public class MiniGameResultViewModel : WindowViewModel
    {
        [Binding]
        public CareeristViewModel Careerist { get; private set; } = new CareeristViewModel();

        [Binding]
        public string XpReward { get; private set; } = "";

        [Binding]
        public bool NoLootbox { get; private set; } = false;

        [Binding]
        public ObservableList<MiniGameResultRecord> Results { get; private set; } = new ObservableList<MiniGameResultRecord>();

        [Inject] public IPersonaManager PersonaManager { get; set; }

        [Inject] public MiniGameCompleteWithoutRewards MiniGameCompleteWithoutRewards { get; set; }

        public void InitWith(MiniGameWindowOptions options)
        {
            Careerist.UpdateViewWith(options.Careerist, PersonaManager);
            // Sorting here lets callers add records in any order: places 3, 1, 2, 4 are shown as
            // 1, 2, 3, 4. Rows are appended to whatever the list already holds.
            Results.AddRange(options.Results.OrderBy(record => record.Place));
            Careerist.Refresh();
            XpReward = $"+{options.XpReward}";
            // True when the options carry no lootbox.
            NoLootbox = options.Lootbox == null;
        }

        public void FireMiniGameCompleteWithoutRewards()
        {
            MiniGameCompleteWithoutRewards.Dispatch();
        }
    }
}
