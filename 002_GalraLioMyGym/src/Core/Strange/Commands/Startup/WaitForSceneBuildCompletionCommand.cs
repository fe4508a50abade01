/*
 * Holds the startup sequence until the view of every room in RoomManager reports IsReady. It
 * rechecks after each AsyncTools wait.
 */
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Rooms.Facade;
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
  public class WaitForSceneBuildCompletionCommand : Command
  {
    [Inject]
    public IRoomManager RoomManager { get; set; }

    [Inject]
    public PerformingLoadingStep PerformingLoadingStep { get; set; }

    public override async void Execute()
    {
      PerformingLoadingStep.Dispatch(LoadingStep.BuildingRooms);
      Retain();
      while (SomeRoomsAreStillLoading())
      {
        await AsyncTools.GetAwaiter(0);
      }

      Release();
    }

    private bool SomeRoomsAreStillLoading()
    {
      // With no rooms, Any returns false, so the command releases without waiting.
      return RoomManager.AllRooms.Any(room => !RoomManager.GetView(room.Type).IsReady);
    }
  }
}
