/*
 * Room-transfer command whose target room name is "Club". All transfer behaviour comes from
 * TransferToRoomCommand.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Providers;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands
{
    public class TransferToClubCommand : TransferToRoomCommand
    {
        protected override string RoomName
        { 
            get { return "Club"; }
        }
    }
}
