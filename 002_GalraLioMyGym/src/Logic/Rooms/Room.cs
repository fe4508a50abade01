/*
 * A room tracks its expand level, size and unlocked floor blocks, saves and restores them, and
 * runs unlock or expand purchases that spend the player's money. An unlock either raises the level
 * at once or starts a countdown timer. While that timer exists the room acts as a skippable timed
 * process, and its skip mode, cost and result come from the injected skip strategy. Block-grid
 * rooms expand one block at a time: a paid block waits in a pending list until its resources load,
 * then joins Blocks, the level rises and OnExpandOrUnlockComplete fires. A coroutine spawns
 * passersby up to the setup limits, and queue queries filter the person manager's persons by room
 * name and order them by spawn time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Rooms;
using SkipLogic = GalraLio.MyGym.Logic.Common.SkipLogic;

namespace GalraLio.MyGym.Logic.Rooms
{
    public class Room : SkipLogic.ISkippable, SkipLogic.ITimedProcess
    {
        [Inject] public PlayerProfile.IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public Persons.IPersonManager PersonManager { get; set; }
        [Inject] public global::GalraLio.MyGym.Core.Strange.ICoroutineProvider Coroutiner { get; set; }
        [Inject] public global::GalraLio.MyGym.Core.Analytics.IAnalytics Analytics { get; set; }
        [Inject] public Common.SkipLogic.Strategies.ISkipStrategy SkipStrategy { get; set; }
        [Inject] public Facade.IRoomManager RoomManager { get; set; }
        [Inject] public IDateTime DateTime { get; set; }
        [Inject] public global::GalraLio.MyGym.Core.Content.IResourcesProvider ResourcesProvider { get; set; }

		/// <summary>
		/// Only read for the player level sent with the unlock analytics event; spending and level
		/// checks go through PlayerProfile.
		/// </summary>
		[Inject] public PlayerProfile.IPlayerProfileManager ProfileManager { private get; set; }
        public event Action<Room> OnExpandOrUnlockComplete;

        /// <summary>
        /// Non-null only while a timed unlock runs; its presence switches Skippable, SkipMode,
        /// SkipCost, EndTime and the timer values between active and disabled or zero states.
        /// </summary>
        global::GalraLio.MyGym.Core.Timer.TimerFloat expandUnlockTimer;
        SkipLogic.Settings.ISkipSettings customSkipSettings;
        /// <summary>
        /// Coordinates already paid for whose block resources are still loading; checked together
        /// with Blocks so the same cell cannot be bought twice meanwhile.
        /// </summary>
        readonly List<RoomCoordinates> pendingBlocks = new List<RoomCoordinates>();

        public Data.Room.IRoomSetupDataInfo SetupData { get; }

        public string Name => Type.ToString();

        public Data.Room.RoomType Type => SetupData.roomType;
        
        public virtual int ExpandLevel { get; private set; }

        public virtual RoomCoordinates CurrentSize { get; private set; }

        /// <summary>
        /// Returns the room itself only while an unlock timer runs, so a room with no timer is seen
        /// as not skippable.
        /// </summary>
        public virtual SkipLogic.ISkippable Skippable => expandUnlockTimer == null ? null : this;

        
        /// <summary>
        /// The running timer object is stored as it is, and only blocks already in Blocks are
        /// written, each saving itself.
        /// </summary>
        public Data.Room.RoomData Serialize()
        {
            return new Data.Room.RoomData {
                currentSize = CurrentSize,
                expandLevel = ExpandLevel,
                expandUnlockTimer = expandUnlockTimer,
                blocks = Blocks.Select(block => block.Serialize()).ToList(),
            };
        }

        /// <summary> Room exists. </summary>
        public virtual bool Exists => true;

        /// <summary> Current size in block cells. </summary>
        public virtual int SizeInCells
        {
            get
            {
                switch (SetupData.roomExpandMode)
                {
                    case Data.Room.RoomExpandMode.BlockGrid:
                        // Block-grid cells count only blocks beyond the first: ExpandLevel 3 with
                        // blockSize 4 gives 2 * 4 * 4 = 32, and levels 0 and 1 both give 0.
                        return Math.Max(0, ExpandLevel - 1) * SetupData.blockSize * SetupData.blockSize;
                    default:
                        // Other modes use the area of CurrentSize.
                        return CurrentSize.GetSquare();
                }
            }
        }

        /// <summary>
        /// Replaced by the constructor with a rebuilt list when save data carries blocks; otherwise
        /// it starts empty.
        /// </summary>
        public List<Data.Room.RoomBlock> Blocks { get; } = new List<Data.Room.RoomBlock>();

        /// <summary> Number of persons in room queue. </summary>
        public int NumberOfPersonsInQueue => PersonManager.persons.Values.Count(x =>
            x.state == Data.Person.PersonState.InQueue && x.roomName == Name);

        /// <summary> First person in room queue. Can be null. </summary>
        public Persons.Person FirstPersonInQueue =>
            PersonManager.persons.Values.Where(x => x.state == Data.Person.PersonState.InQueue && x.roomName == Name)
                .OrderBy((x) => x.spawnTime).FirstOrDefault();

        /// <summary>
        /// Includes the level, so each unlock stage gets its own skip tag: a room named X at level
        /// 2 gives "XUnlockDuration2".
        /// </summary>
        public string SkipContextTag => $"{Name}UnlockDuration{ExpandLevel}";
        public SkipLogic.SkipMode SkipMode =>
            ExpandUnlockTimer == null ? SkipLogic.SkipMode.Disabled : SkipStrategy.GetSkipMode(SkipSettings, TimeLeft);
        public SkipLogic.Settings.ISkipSettings SkipSettings
        {
            // A value set here takes over from the room manager's shared settings; setting null
            // falls back to them again.
            get => customSkipSettings ?? RoomManager.UnlockOrExpandSkipSettings;
            set => customSkipSettings = value;
        }

        /// <summary>
        /// Recomputed on every read from the current UTC clock plus the timer's remaining seconds;
        /// with no timer it returns DateTime.MinValue.
        /// </summary>
        public DateTime EndTime => ExpandUnlockTimer == null ? DateTime.MinValue : (DateTime.UtcNow + TimeSpan.FromSeconds(ExpandUnlockTimer.SecondsToFinish));

        public float TotalTime => ExpandUnlockTimer?.SecondsTotal ?? 0f;
        public float TimeLeft => ExpandUnlockTimer?.SecondsToFinish ?? 0f;

        public ItemPrice SkipCost =>
            ExpandUnlockTimer == null ? null : SkipStrategy.GetSkipCost(SkipSettings, TimeLeft);

        global::GalraLio.MyGym.Core.Timer.TimerFloat ExpandUnlockTimer => expandUnlockTimer;

        public bool IsBlockUnlocked(RoomCoordinates coordinates)
        {
            // The invalid position is rejected before the search, so it never matches a block.
            return coordinates != RoomCoordinates.InvalidPosition && Blocks.Any(block => block.Coordinates == coordinates);
        }

        protected Room() { }

        /// <summary>
        /// With no save data the room starts at the first costed level and the setup's initial
        /// size; with save data the timer, level, size and blocks are restored and
        /// OnDataInitialized is not called.
        /// </summary>
        protected Room(Data.Room.IRoomSetupDataInfo rsdi, Data.Room.RoomData data)
        {
            SetupData = rsdi;
            if (data == null)
            {
                ExpandLevel = GetInitialExpandLevel(rsdi.name);
                var size = rsdi.initialSizeInCells;
                CurrentSize = new RoomCoordinates(size.x, size.y);
                // Subclass hook that runs only for freshly created rooms.
                OnDataInitialized();
            }
            else
            {
                this.expandUnlockTimer = data.expandUnlockTimer;
                this.ExpandLevel = data.expandLevel;
                CurrentSize = data.currentSize;
                // Each saved block is rebuilt with a square floor of FloorTilesCount tiles per
                // side, the same size Unblock gives new blocks.
                if (data.blocks != null)
                    Blocks = data.blocks
                        .Select(save => new Data.Room.RoomBlock(save, RoomCoordinates.One * rsdi.FloorTilesCount))
                        .ToList();
            }
        }

        protected virtual void OnDataInitialized()
        {
        }

        static int GetInitialExpandLevel(string roomName)
        {
            // Picks the lowest level listed for this room with a cost above zero; if none exists,
            // FirstOrDefault yields 0.
            return Data.DataTables.instance.expand
                .Where((expandEntry) => expandEntry.Key.roomName == roomName && expandEntry.Value.cost > 0)
                .OrderBy((expandEntry) => expandEntry.Key.expandLevel)
                .Select((expandEntry) => expandEntry.Key.expandLevel).FirstOrDefault();
        }

        public void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            // Advances a running timer by the seconds spent offline; with no timer there is
            // nothing to advance.
            expandUnlockTimer?.FastForward((float)timePassedSinceSave.TotalSeconds);
        }

        public async Task<SkipLogic.SkipResult> TrySkipAsync(SkipLogic.Settings.ISkipSettings customSettings = null)
        {
            if (expandUnlockTimer == null)
                return SkipLogic.SkipResult.Failed;

            // Settings and time left are captured before the await and reused for time reduction:
            // SkipRatio 0.5 with 600 s left fast-forwards 300 s.
            var currentSkipSettings = customSettings ?? SkipSettings;
            var currentSkipTimeLeft = TimeLeft;
            var skipResult = await SkipStrategy.TrySkipAsync(currentSkipSettings, currentSkipTimeLeft, SkipContextTag);

            switch (skipResult)
            {
                case SkipLogic.SkipResult.Failed:
                    Debug.LogWarning($"{SkipContextTag} skipping not allowed!");
                    return SkipLogic.SkipResult.Failed;
                case SkipLogic.SkipResult.Skipped:
                    // A full skip clears the timer and raises the level, completing the timed
                    // unlock.
                    expandUnlockTimer = null;
                    ExpandLevel++;
                    break;
                case SkipLogic.SkipResult.GenericBooster:
                case SkipLogic.SkipResult.TimeReduced:
                    expandUnlockTimer.FastForward(currentSkipSettings.SkipRatio * currentSkipTimeLeft);
                    break;
            }
            // Fires for every result except Failed, so listeners also hear of time reductions in
            // which the level did not change.
            OnExpandOrUnlockComplete?.Invoke(this);
            return skipResult;
        }

        public virtual int GetSizeInCellsAtExpandLevel(int expandLevel)
        {
            switch (SetupData.roomExpandMode)
            {
                case Data.Room.RoomExpandMode.BlockGrid:
                    // Counts expandLevel whole blocks: level 3 with blockSize 4 gives 3 * 4 * 4 =
                    // 48; non-grid modes give 0.
                    return expandLevel * SetupData.blockSize * SetupData.blockSize;
                default:
                    return 0;
            }
        }

        public int GetQueueIndex(Persons.Person person)
        {
            if (person == null)
                return -1;
            if (person.state != Data.Person.PersonState.InQueue)
                return -1;
            // Orders in-queue persons that share the given person's room name by spawn time, so
            // index 0 is first in line and -1 means not found.
            var queue = PersonManager.persons.Values.Where(x => x.state == Data.Person.PersonState.InQueue && x.roomName == person.roomName).OrderBy((x) => x.spawnTime).ToArray();
            return Array.IndexOf(queue, person);
        }

        public virtual int GetNextExpandLevel()
        {
            // Looks up the player level required for the stage after the current one.
            return GetExpandUnlockLevel(ExpandLevel + 1);
        }

        public virtual int GetExpandUnlockLevel(int expandStage)
        {
            // Stage N reads the table row keyed by level N - 1, the purchase that leads to stage
            // N; a missing row returns -1.
            if (Data.DataTables.instance.expand.TryGetValue(Data.Room.RoomExpandInfo.CreateKey(expandStage - 1, Name), out var roomExpandData))
                return roomExpandData.unlockLevel;
            return -1;
        }

        public void StartPasserbySpawn(float spawnCheckRate, float warmupSpawnCheckRate)
        {
            // No spawning when the room has no auto-fill limit or a zero spawn chance.
            if (SetupData.autoFillUpRoomLimit <= 0 || SetupData.queueSpawnChancePerFreeSlotPerMinute <= 0)
                return;
                
            Coroutiner.StartCoroutine(PasserbySpawnJob(spawnCheckRate, warmupSpawnCheckRate));
        }

        public virtual Data.Cost GetExpandCost()
        {
            // Keyed by the current level; returns null both when no row exists and when the
            // player's level is below the row's unlock level, and callers treat null as unable to
            // buy.
            if (Data.DataTables.instance.expand.TryGetValue(Data.Room.RoomExpandInfo.CreateKey(ExpandLevel, Name), out var expandData))
            {
                if (PlayerProfile.level < expandData.unlockLevel)
                    return null;
                else
                    return expandData.CreateCost();
            }
            else
                return null;
        }

        public virtual bool TryExpandRequest(int index)
        {
            // Level 0 means the room is locked; TryUnlockRequest must raise it first.
            if (ExpandLevel == 0)
            {
                Debug.LogError($"Cannot expand room {Name}, it's at zero expand level, must be unlocked first instead!");
                return false;
            }
            
            // Try expanding by blocks
            if (SetupData.roomExpandMode == Data.Room.RoomExpandMode.BlockGrid)
            {
                var coordinates = RoomCoordinates.FromInt(index);
                
                // One block is unlocked by default, so a grid is full at level area + 1; a 3x3
                // grid stops at level 10.
                if (ExpandLevel >= SetupData.maxSizeInBlocks.GetSquare() + 1 /* max 1 block is unlocked by default */)
                {
                    Debug.LogError($"Cannot expand room {Name}, already reached maximum size.");
                    return false;
                }
                    
                if (coordinates == RoomCoordinates.InvalidPosition || 
                    coordinates.x > SetupData.maxSizeInBlocks.x || coordinates.y > SetupData.maxSizeInBlocks.y)
                {
                    Debug.LogError($"Cannot expand room {Name}, requested expand block index is wrong.");
                    return false;
                }

                // Pending blocks are checked too, so a second request for a block that is still
                // loading is refused.
                if (Blocks.Any(block => block.Coordinates == coordinates) || pendingBlocks.Any(pending => pending == coordinates))
                {
                    Debug.LogError($"Cannot expand room {Name}, block is already unlocked!!! Probable data corruption.");
                    return false;
                }
                
                var expandCost = GetExpandCost();
                if (expandCost == null)
                {
                    Debug.LogError($"Cannot expand room {Name}, it's already reached maximum size.");
                    return false;
                }

                // Nothing below runs unless the payment succeeds.
                if (!PlayerProfile.SpendMoney(expandCost.ToItemPrice(),
                    new global::GalraLio.MyGym.Core.Analytics.SpendingInfo("Expand", $"ExpandLevel {ExpandLevel}"), out _, true))
                    return false;

                // The cell is marked pending before loading starts; Unblock is not awaited, so the
                // request returns true while resources are still loading.
                pendingBlocks.Add(coordinates);
                Unblock(coordinates);

                return true;                
            }

            Debug.LogError($"Expand request is unsupported for expand mode {SetupData.roomExpandMode} (Room name: {Name}).");

            return false;
        }

        private async Task Unblock(RoomCoordinates coordinates)
        {
            // Block floors are square, FloorTilesCount tiles per side.
            var roomBlock = new Data.Room.RoomBlock(coordinates, RoomCoordinates.One * SetupData.FloorTilesCount);
            try
            {
                await roomBlock.PrepareResources(ResourcesProvider);
            }
            catch (Exception e)
            {
                Debug.LogError($"Failed to prepare resources of block {coordinates} in room {Name}: {e}");
            }
            // The pending mark is removed whether or not loading succeeded.
            pendingBlocks.RemoveAll(pending => pending == coordinates);
            
            // The block is added only after its resource loading ends, so listeners of the event
            // see a prepared block unless loading failed; the paid-for block is added either way.
            Blocks.Add(roomBlock);
            // Each finished block raises the level by one.
            ExpandLevel++;
            OnExpandOrUnlockComplete?.Invoke(this);
        }

        public virtual bool TryUnlockRequest()
        {
            // A missing table row for the current level means there is no further stage to buy.
            if (!Data.DataTables.instance.expand.TryGetValue(Data.Room.RoomExpandInfo.CreateKey(ExpandLevel, Name), out var roomExpandData))
            {
                Debug.LogError($"Cannot get expand info from Expand data table for expand level {ExpandLevel} for room {Name}," +
                               $" probably it's size already reached maximum.");
                return false;
            }

            if (expandUnlockTimer != null)
            {
                Debug.LogError($"Invalid room unlock request, unlock is already pending for room '{Name}'.");
                return false;
            }

            // Also null when the player's level is below the row's unlock level.
            var unlockCost = GetExpandCost();
            if (unlockCost == null)
            {
                Debug.LogError($"Invalid room unlock request, no unlock cost, probably room '{Name}' is already at max expand level.");
                return false;
            }
            
            if (!PlayerProfile.SpendMoney(unlockCost.ToItemPrice(), new global::GalraLio.MyGym.Core.Analytics.SpendingInfo(Name, "Unlock " + ExpandLevel), out _, true))
                return false;
                
            // A positive duration starts a timer and leaves the level unchanged until a skip
            // completes it; a zero duration unlocks at once and fires the completion event.
            if (roomExpandData.duration > TimeSpan.Zero)
            {
                expandUnlockTimer = new global::GalraLio.MyGym.Core.Timer.TimerFloat((float)roomExpandData.duration.TotalSeconds);
				
				Analytics.GameEvent("Start Unlock " + Name, "Player Level", ProfileManager.level);

                Debug.Log($"Set unlock timer of {roomExpandData.duration.TotalSeconds} for expand level {ExpandLevel} (Room name: {Name}).");
            }
            else
            {
                ExpandLevel++;
                OnExpandOrUnlockComplete?.Invoke(this);
            }
            return true;
        }

        System.Collections.IEnumerator PasserbySpawnJob(float spawnCheckRate, float warmupSpawnCheckRate)
        {
            // -1 marks that nothing has spawned yet, which forces a spawn at the first check below
            // the room limit.
            float lastSpawnTime = -1;
            // Waits one frame before the first check.
            yield return null;
            while (true)
            {
                var count = PersonManager.persons.Values.Count(x => x is Persons.PersonPasserby && x.roomName == Name);
                // Below the queue limit a passerby spawns on every check; between the queue and
                // room limits the chance grows with elapsed time and free slots: 6 per minute, 5
                // free slots and 2 s elapsed gives 2 * 0.1 * 5 = 1, a certain spawn.
                if (count < SetupData.autoFillUpRoomLimit)
                    if (count < SetupData.autoFillUpQueueLimit
                        || lastSpawnTime < 0
                        || UnityEngine.Random.value < (Time.time - lastSpawnTime) * (SetupData.queueSpawnChancePerFreeSlotPerMinute / 60f) * (SetupData.autoFillUpRoomLimit - count))
                    {
                        lastSpawnTime = Time.time;
                        PersonManager.CreatePasserby(Type, Persons.Person.EntranceMode.ImmediateEntrance);
                        count++;
                    }
                // Checks at spawnCheckRate while under the queue limit, then at
                // warmupSpawnCheckRate.
                yield return new UnityEngine.WaitForSeconds(count < SetupData.autoFillUpQueueLimit ? spawnCheckRate : warmupSpawnCheckRate);
            }
        }

        public async Task Prepare()
        {
            // Blocks load one after another, each awaited before the next starts.
            foreach (var block in Blocks)
                await block.PrepareResources(ResourcesProvider);
        }

        public virtual void CommitFloorChanges(List<View.Rooms.BlockGridRoom.FloorPaintStep> changes)
        {
            // The base room rejects painting; subclasses override these methods to apply changes.
            Debug.LogError($"Room {Type} does not support floor painting");
        }

        public virtual void CommitWallChanges(List<View.Rooms.BlockGridRoom.Walls.WallPaintStep> changes)
        {
            Debug.LogError($"Room {Type} does not support wall painting");
        }

        /// <summary>
        /// The base room never asks for persons and its Spawn does nothing; subclasses override
        /// these.
        /// </summary>
        public virtual bool NeedsPersonAutoFillUp() => false;

        public virtual bool NeedsPerson() => false;

        public virtual void Spawn(Persons.Person.EntranceMode mode) { }
    }
}
