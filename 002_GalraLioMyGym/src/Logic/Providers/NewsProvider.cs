/*
 * Merges news from local data, public data tables and runtime server messages into one list,
 * newest first, and persists read state across sessions. Deserialize splits saved entries. Those
 * with a body become server messages if younger than storeTime, and the rest wait in LoadedNews.
 * OnGameStarted then builds the local and public entries, and Restore matches each one to a
 * waiting entry by Id, so restoring only takes effect if Deserialize ran first. Register adds new
 * server messages, requests a same-frame save and dispatches NewsUpdated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Logic.FacadesBase;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.News;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Network.Messages;

namespace GalraLio.MyGym.Logic.Providers
{
    public class NewsProvider : LogicComponent, INewsProvider, IPersistent<NewsSaveModel>
    {
        [Inject]
        public LocalNewsProvider LocalNewsProvider { get; set; }

        [Inject]
        public DataTables DataTables { get; set; }

        [Inject]
        public IDateTime DateTime { get; set; }

        [Inject]
        public NewsUpdated NewsUpdated { get; set; }

        /// <summary>
        /// Builds the whole merged, sorted list on every read; true if any entry is not yet
        /// acquired.
        /// </summary>
        public bool HasUnreadMessages => GetNews().Any(entry => !entry.IsAcquired);

        List<NewsEntry> ServerMessages { get; set; } = new List<NewsEntry>();
        List<NewsEntry> PublicNews { get; set; } = new List<NewsEntry>();
        List<NewsEntry> LocalNews { get; set; } = new List<NewsEntry>();
        /// <summary>
        /// Saved entries without a body wait here until Restore pairs them with a newly built local
        /// or public entry of the same Id; entries that never match stay here.
        /// </summary>
        List<NewsEntry> LoadedNews { get; set; } = new List<NewsEntry>();

        /// <summary>
        /// Lifetime of saved server messages: one dated 10:00 UTC survives a load only while UtcNow
        /// is before 11:40.
        /// </summary>
        private readonly TimeSpan storeTime = TimeSpan.FromMinutes(100);

        public override void OnGameStarted(GameStartedData startedData)
        {
            LocalNews = LocalNewsProvider.Data.News
                .Select(data => new NewsEntry(data, SaveRequested))
                .ToList();
            Restore(LocalNews);

            PublicNews = DataTables.PublicNews.Select(data => new NewsEntry(data, SaveRequested))
                .ToList();
            Restore(PublicNews);

        }

        private void Restore(List<NewsEntry> news)
        {
            foreach (var entry in news)
            {
                // Removing each match after use means a saved entry restores at most one built
                // entry, even if Ids repeat.
                var restore = LoadedNews.FirstOrDefault(newsEntry => newsEntry.Id == entry.Id);
                if (restore != null)
                {
                    entry.RestoreWith(restore);
                    LoadedNews.Remove(restore);
                }
            }
        }

        public List<NewsEntry> GetNews()
        {
            // Union drops entries that compare equal before ordering by Date descending.
            return LocalNews.Union(ServerMessages)
                .Union(PublicNews)
                .OrderByDescending(o => o.Date)
                .ToList();
        }

        public void Register(NewsMessage personalMessage)
        {
            var entry = new NewsEntry(personalMessage, SaveRequested);

            // Duplicates are checked only against ServerMessages by Id, so a repeated message
            // neither saves nor notifies again.
            if (ServerMessages.Any(newsEntry => newsEntry.Id == entry.Id))
            {
                return;
            }

            ServerMessages.Add(entry);

            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

            NewsUpdated.Dispatch();
        }

        public Priority LoadPriority { get; } = Priority.Low;

        void IPersistent.OnPreLoad()
        {
        }

        void IPersistent.OnLoaded(bool success)
        {
        }

        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
        }

        void IPersistent.OnLoadSkipped()
        {
        }

        void IPersistent.InitDefaultData()
        {
        }

        public NewsSaveModel Serialize()
        {
            // Writes the merged list, so local and public entries are saved alongside server
            // messages.
            var save = new NewsSaveModel
            {
                News = GetNews().Select(entry => entry.Serialize()).ToList()
            };

            return save;
        }

        public bool Deserialize(NewsSaveModel save)
        {
            foreach (var entry in save.News.Select(model => new NewsEntry(model, SaveRequested)))
            {
                if (entry.HasBody)
                {
                    // Expired messages are dropped here and so are absent from the next save.
                    if (entry.Date + storeTime > DateTime.UtcNow)
                    {
                        ServerMessages.Add(entry);
                        Debug.Log($"adding to server news: {entry.Id}");
                    }
                }
                else
                {
                    LoadedNews.Add(entry);
                    Debug.Log($"adding to loaded news: {entry.Id}");
                }
            }

            return true;
        }
    }
}
