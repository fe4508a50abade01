/*
 * Stores the mini-game result as JSON in PlayerPrefs under a per-profile key, or removes the
 * stored entry when the result is not filled.
 */
using Newtonsoft.Json;
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Modules.Career.MiniGames.VO;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Career.MiniGames
{
    public class SaveMiniGameRewardCommand : Command
    {
        [Inject]
        public MiniGameResultVO MiniGameResultVo { set; get; }
        
        [Inject]
        public Session Session { set; get; }

        public override void Execute()
        {
            // Null-conditional access keeps a missing session or session data from throwing while
            // the key is built.
            var playerPrefsKey = $"{Session?.Data?.profileId}.mvo";
            
            if (!MiniGameResultVo.Filled)
            {
                PlayerPrefs.DeleteKey(playerPrefsKey);
                return;
            }

            var content = JsonConvert.SerializeObject(MiniGameResultVo);
            
            PlayerPrefs.SetString(playerPrefsKey, content);
            // Save writes to disk right away instead of waiting for the application to quit.
            PlayerPrefs.Save();
        }
    }
}
