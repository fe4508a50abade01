/*
 * Scene component holding a level id and the bot character controllers placed in that level.
 */
using System.Collections.Generic;
using GalraLio.MyGym.View.Actors.Helpers;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Career.MiniGames
{
    public class MiniGameLevel : MonoBehaviour
    {
        public string Id;
        public List<CharacterBodyController> Bots;
    }
}
