/*
 * One level's data: experience, reward, daily quest coins and experience, the level number and two
 * resource strings, with no CSVName attributes.
 */
using GalraLio.MyGym.DataProcessing.CSV;
using UnityEngine;

namespace GalraLio.MyGym.Data
{
    public class PlayerLevelData
    {
        public int exp;

        public int reward;

        public int dailyquest_coins;

        public int dailyquest_exp;
        
        public int lvl;

        public string resource_1;

        public string resource_2;
    }
}
