/*
 * Decides which of two saves, the one on the device and the one from the server, the game keeps.
 * AutoConflictSolver settles clear cases from corruption, emptiness, a debug override and the
 * last-save time and experience in each save's meta, and reports NotSolved when time and
 * experience point to different saves; RemoteOnlyConflictSolver always takes the remote one.
 * ManualConflictSolver shows both saves' level, experience and age in a conflict view and
 * completes its task with the one the player picks. ManualSocialConflictSolver handles a social
 * account tied to another save: it either relinks the network to the device account or restores
 * the account from the network and reloads the game.
 */
namespace GalraLio.MyGym.Logic.Core.Saves.Conflicts
{
    using System.Threading.Tasks;
    using Data;
    using JetBrains.Annotations;
    using strange.extensions.injector.api;
    using GalraLio.MyGym.Core.Network;

    public class AutoConflictSolver: IAutoConflictSolver
    {
        [Inject]
        [UsedImplicitly]
        public DebugSettings DebugSettings { get; set; }

        public ConflictSolveResult Solve(SaveData local, SaveData remote)
        {
            // Only both saves being corrupted stops here; a single corrupted save goes on to the
            // checks below.
            if(local.HasErrors && remote.HasErrors)
            {
                return new ConflictSolveResult { Status = ConflictSolveStatus.BothCorrupted };
            }

            if(local.IsEmpty && remote.IsEmpty)
            {
                return new ConflictSolveResult { Status = ConflictSolveStatus.BothEmpty };
            }

            // An empty side loses to the other side whatever that side holds.
            if(local.IsEmpty)
            {
                return this.Choose(remote);
            }

            if(remote.IsEmpty)
            {
                return this.Choose(local);
            }

            // The debug flag is only reached when both saves have content.
            if(this.DebugSettings.Data.UseLocalSave)
            {
                Debug.LogWarning("'Use Local Save' Flag Set - choosing local");
                return this.Choose(local);
            }

            var localMeta = local.Result.Meta();
            var remoteMeta = remote.Result.Meta();

            // Equal save times go to the local save.
            var chosenByDate = localMeta.LastSave >= remoteMeta.LastSave ? local : remote;

            // With equal experience the newer save wins.
            if(localMeta.Exp == remoteMeta.Exp)
            {
                return this.Choose(chosenByDate);
            }

            // Example: local saved at 12:00 with 100 exp, remote at 11:00 with 150 exp: date picks
            // local, exp picks remote, so the result is NotSolved. Had remote been saved at 13:00,
            // both would pick remote and it is chosen.
            var chosenByExp = localMeta.Exp >= remoteMeta.Exp ? local : remote;

            if(chosenByDate == chosenByExp)
            {
                return this.Choose(chosenByExp);
            }

            // Result stays null when the conflict is not solved.
            return new ConflictSolveResult { Status = ConflictSolveStatus.NotSolved };
        }

        private ConflictSolveResult Choose(SaveData result)
        {
            return new ConflictSolveResult { Status = ConflictSolveStatus.Solved, Result = result };
        }
    }

    public class RemoteOnlyConflictSolver: IAutoConflictSolver
    {
        public ConflictSolveResult Solve(SaveData local, SaveData remote)
        {
            // The local save is ignored, as is whether the remote one is empty or corrupted.
            return new ConflictSolveResult { Result = remote, Status = ConflictSolveStatus.Solved };
        }
    }

    public class ConflictSolveResult
    {
        public ConflictSolveStatus Status { get; set; }
        public SaveData Result { get; set; }
    }
}

namespace GalraLio.MyGym.Logic.Core.Saves.Conflicts
{
    using System;
    using System.Threading.Tasks;
    using Data;
    using JetBrains.Annotations;
    using strange.extensions.injector.api;
    using GalraLio.MyGym.Core.Network;
    using GalraLio.MyGym.Data;
    using GalraLio.MyGym.Data.PlayerProfile;
    using GalraLio.MyGym.View.UI;

    public class ManualConflictSolver: IManualConflictSolver
    {
        [Inject]
        [UsedImplicitly]
        public IConflictView ConflictView { get; set; }

        public async Task<SaveData> Solve(SaveData local, SaveData remote)
        {
            return await this.ResolveConflictAsync(local, remote);
        }

        private Task<SaveData> ResolveConflictAsync(SaveData local, SaveData remote)
        {
            var localMeta = local.Result.Meta();
            var remoteMeta = remote.Result.Meta();

            // The task completion source turns the view's callbacks into an awaitable task; the
            // task completes only when one of them runs.
            var tcs = new TaskCompletionSource<SaveData>();

            var experienceLevels = new ExperienceLevels(DataTables.instance.experienceLevels);

            // Ages are measured from DateTime.UtcNow when the view opens. The first callback picks
            // the remote (cloud) save, the second the local (device) one; each calls SetResult,
            // which throws if the task has already completed, so only one may run, and only once.
            this.ConflictView.Show(new ConflictViewData
            {
                DeviceLevel = localMeta.Level,
                DeviceExp = localMeta.Exp.ToString(),
                DeviceExpRatio = (float)experienceLevels.GetExpRatio(localMeta.Exp, localMeta.Level),
                DeviceDateAgo = DateTime.UtcNow - localMeta.LastSave,

                CloudLevel = remoteMeta.Level,
                CloudExp = remoteMeta.Exp.ToString(),
                CloudExpRatio = (float)experienceLevels.GetExpRatio(remoteMeta.Exp, remoteMeta.Level),
                CloudDateAgo = DateTime.UtcNow - remoteMeta.LastSave
            },
            () => { tcs.SetResult(remote); },
            () => { tcs.SetResult(local); });

            return tcs.Task;
        }
    }
}

namespace GalraLio.MyGym.Logic.Core.Saves.Conflicts
{
    using System;
    using System.Threading.Tasks;
    using Data;
    using JetBrains.Annotations;
    using strange.extensions.injector.api;
    using GalraLio.MyGym.Core.Network;
    using GalraLio.MyGym.Core.PlatformSpecific;
    using GalraLio.MyGym.Core.Social;
    using GalraLio.MyGym.Core.Strange.Signals;
    using GalraLio.MyGym.Data;
    using GalraLio.MyGym.Data.PlayerProfile;
    using GalraLio.MyGym.Logic.Serialization;
    using GalraLio.MyGym.View.UI;

    public class ManualSocialConflictSolver: ISocialConflictSolver
    {
        /// <summary>
        /// The task is created once per instance and can complete only once, so each instance can
        /// settle one social conflict.
        /// </summary>
        private readonly TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
        private SocialNetworkType socialNetwork;
        private SaveModel conflictedSaveModel;
        private string idInNetwork;

        [UsedImplicitly]
        [Inject]
        public SavePipeline SavePipeline { get; set; }

        [UsedImplicitly]
        [Inject]
        public FriendsExpired FriendsExpired { get; set; }

        [UsedImplicitly]
        [Inject]
        public Session Session { get; set; }

        [UsedImplicitly]
        [Inject]
        public SaveHolder SaveHolder { get; set; }

        [UsedImplicitly]
        [Inject]
        public ChangeSaveBehaviour ChangeSaveBehaviour { get; set; }

        [UsedImplicitly]
        [Inject]
        public RestoreMyGym RestoreMyGym { get; set; }

        [Inject("Offline")]
        [UsedImplicitly]
        public ISaveIoWorker LocalSaver { get; set; }

        [Inject]
        [UsedImplicitly]
        public IServerApi ServerApi { get; set; }

        [Inject]
        [UsedImplicitly]
        public QuitFromApp QuitFromApp { get; set; }

        [Inject]
        [UsedImplicitly]
        public IConflictView ConflictView { get; set; }

        [Inject]
        [UsedImplicitly]
        public IStoreOpener StoreOpener { get; set; }

        [Inject]
        [UsedImplicitly]
        public IModalConfirmWindow ModalConfirmWindow { get; set; }

        [Inject]
        [UsedImplicitly]
        public Game Game { get; set; }

        public async Task<bool> SolveSocialConflict(SocialNetworkType conflictedSocialNetwork, string conflictedSave, string idInNetwork)
        {
            this.idInNetwork = idInNetwork;
            this.socialNetwork = conflictedSocialNetwork;

            if(!string.IsNullOrEmpty(conflictedSave))
            {
                // The conflicted save text is parsed through the save pipeline with a string
                // reader; an empty or null string skips this, leaving the model null.
                var conflictedSaveResult = await this.SavePipeline.GetSaveModelAsync(new StringSaveReader(), conflictedSave);

                this.conflictedSaveModel = conflictedSaveResult.SaveModel;

                // A save written by a newer build asks the player to update; confirming opens the
                // store and quits. The method then waits on the same task without picking either
                // account.
                if(this.conflictedSaveModel.CameFromNewBuild)
                {
                    this.ModalConfirmWindow.QueueModalConfirmMessage(
                        Loc.Get("SaveGameLoadingFailedHeader"),
                        Loc.Get("StartupErrorOldClient"),
                        () =>
                        {
                            this.StoreOpener.OpenStore();
                            this.QuitFromApp.Dispatch(false);
                        },
                        Loc.Get("UpdateGameButton"), null, "", GalraLio.MyGym.View.UI.ModalConfirmWindow.IconType.Default
                    );

                    return await this.tcs.Task;
                }
            }

            // Without a conflicted save there is nothing to restore, so the device account is kept.
            if(this.conflictedSaveModel == null)
            {
                this.OnUseDevice();
                return await this.tcs.Task;
            }

            var conflictedSaveMeta = this.conflictedSaveModel.Meta();

            // On the game's first session the conflicted account is restored without asking.
            if(this.Game.IsFirstSession)
            {
                this.OnUseCloud();
                return await this.tcs.Task;
            }

            // The device save is read through the offline saver, with no source string.
            var deviceSave = await this.SavePipeline.GetSaveModelAsync(this.LocalSaver, null);
            var deviceSaveMeta = deviceSave.SaveModel.Meta();

            var experienceLevels = new ExperienceLevels(DataTables.instance.experienceLevels);

            // The first callback restores the cloud account, the second keeps the device account.
            this.ConflictView.ShowSocialConflict(new ConflictViewData
            {
                DeviceLevel = deviceSaveMeta.Level,
                DeviceExp = deviceSaveMeta.Exp.ToString(),
                DeviceExpRatio = (float)experienceLevels.GetExpRatio(deviceSaveMeta.Exp, deviceSaveMeta.Level),
                DeviceDateAgo = DateTime.UtcNow - deviceSaveMeta.LastSave,

                CloudLevel = conflictedSaveMeta.Level,
                CloudExp = conflictedSaveMeta.Exp.ToString(),
                CloudExpRatio = (float)experienceLevels.GetExpRatio(conflictedSaveMeta.Exp, conflictedSaveMeta.Level),
                CloudDateAgo = DateTime.UtcNow - conflictedSaveMeta.LastSave
            },
            this.OnUseCloud,
            this.OnUseDevice);

            return await this.tcs.Task;
        }

        private async void OnUseDevice()
        {
            // The network is relinked to the account on this device; the task completes with true
            // whatever the response says.
            var response = await this.ServerApi.RelinkSocialNetworkAsync(this.socialNetwork, this.idInNetwork);

            var isError = !response.IsOk;

            this.tcs.SetResult(true);
        }

        /// <summary>
        /// async void because it is a view callback. On a failed response the task completes with
        /// false and nothing is restored.
        /// </summary>
        private async void OnUseCloud()
        {
            var response = await this.ServerApi.RestoreAccountFromSocialNetworkAsync(this.socialNetwork, this.idInNetwork);

            if(!response.IsOk)
            {
                this.tcs.SetResult(false);
                return;
            }

            // The task is completed before the reload steps run.
            this.tcs.SetResult(true);

            // Saving is disabled under the Reloading context before the conflicted save goes into
            // SaveHolder, the session is logged out and the game is restored, so that save is what
            // the reload picks up.
            this.ChangeSaveBehaviour.Dispatch(SaveBehaviour.SaveDisabled, SaveBlockingContext.Reloading);
            this.SaveHolder.MakeSnapshot(new RemoteSaveData(this.conflictedSaveModel));

            this.Session.Logout();
            this.RestoreMyGym.Dispatch();
        }
    }
}
