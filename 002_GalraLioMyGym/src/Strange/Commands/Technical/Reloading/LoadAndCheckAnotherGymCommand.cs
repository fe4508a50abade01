/*
 * Loads a friend's gym save and hands it to the save holder so that gym can be shown. The command
 * is retained across the await. An errored or empty save, or one from a newer build, leads to a
 * modal that fails the command only when the user presses a button, so it stays retained until
 * then. On success it makes the visited player the gym owner, logs a visit event, snapshots the
 * player's own save when in main mode, and installs the remote save before releasing.
 */
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Core.Saves;

using strange.extensions.command.impl;

using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Logic.PlayerProfile;

using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;

namespace GalraLio.MyGym.Strange.Commands.Technical.Reloading {
    public class LoadAndCheckAnotherGymCommand : Command {
        [Inject] public Player Player { get; set; }
        [Inject] public IStoreOpener StoreOpener { get; set; }
        [Inject] public GymOwner GymOwner { get; set; }
        [Inject("Friend")] public ISaveIoWorker Worker { get; set; }
        [Inject] public ISaver Saver { get; set; }
        [Inject] public SavePipeline SavePipeline { get; set; }
        [Inject] public SaveHolder SaveHolder { get; set; }
        [Inject] public RemoveSplash RemoveSplash { get; set; }
        [Inject] public PerformingLoadingStep PerformingLoadingStep { get; set; }
        [Inject] public Game Game { get; set; }
        [Inject] public IModalConfirmWindow ModalConfirmWindow { get; set; }
        [Inject] public IAnalytics Analytics { get; set; }
        [Inject] public IPlayerProfileManager ProfileManager { get; set; }

        public override async void Execute() {
            // Retain keeps the command sequence waiting, since Execute returns to its caller at
            // the first await.
            Retain();

            PerformingLoadingStep.Dispatch(LoadingStep.DownloadingFriend);

            // Fetches the visited player's save by profile id through the worker injected under
            // the "Friend" name.
            var parsingResult = await SavePipeline.GetSaveModelAsync(Worker, Player.ProfileId);
            if (parsingResult.HasErrors || parsingResult.IsEmpty)
            {
                NotifyUserAboutError();
                return;
            }
            // A save marked as coming from a new build is refused, and the user is offered a store
            // update instead.
            if (parsingResult.SaveModel.CameFromNewBuild) {
                NotifyUserAboutNewVersion();
                return;
            }

            GymOwner.Owner = Player;

            Analytics.GameEvent("Visit FriendGym",
                    new GameEventParam("Level", ProfileManager.level),
                    new GameEventParam("Friend Level", Player.Level));

            // The player's own state is captured before the remote save replaces it, and only in
            // main mode; from other modes no new snapshot is made.
            if (Game.IsInMainMode) {
                SaveHolder.MakeSnapshot(Saver.CreateSave());
            }
            SaveHolder.SetSave(new RemoteSaveData(parsingResult));
            Release();
         }

        private void NotifyUserAboutError() {
            var header = Loc.Get("SaveGameDemoLoadingFailedHeader");
            var message = Loc.Get("SaveGameDemoLoadingFailedMessage");
            ModalConfirmWindow.QueueModalConfirmMessage(header, message,
                () => {
                    RemoveSplash.Dispatch();
                    Fail();
                },
                Loc.Get("idReturn"));
        }

        private void NotifyUserAboutNewVersion() {
            var header = Loc.Get("SaveGameDemoLoadingFailedHeader");
            var message = Loc.Get("FriendsGymErrorOldClient");
            // Two buttons: return removes the splash and fails; update opens the store first, then
            // does the same.
            ModalConfirmWindow.QueueModalConfirmMessage(header, message,
                () => {
                    RemoveSplash.Dispatch();
                    Fail();
                },
                Loc.Get("idReturn"),
                () => {
                    StoreOpener.OpenStore();
                    RemoveSplash.Dispatch();
                    Fail();
                },
                Loc.Get("UpdateGameButton"));
        }
    }
}
