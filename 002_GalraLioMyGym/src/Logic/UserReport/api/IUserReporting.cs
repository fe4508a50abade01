using System;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.Logic.UserReport.api
{
    /// <summary>
    /// Builds a user (bug) report with screenshots, the log and the save, and submits it; the state,
    /// upload progress and thumbnail are told through the events.
    /// </summary>
    public interface IUserReporting
    {
        UserReportingState State { get; }
        UnityEvent<UserReportingState> ChangeState { get; }
        UnityEvent<float> Progress { get; }
        UnityEvent<Texture2D> ThumbnailView { get; }

        Func<byte[]> LogProvider { set; }
        Func<byte[]> SaveProvider { set; }

        void Configure();
        void Create(bool silent = false);
        void Submit(string category = "", string summary = "", string description = "", bool sendSave = true, bool sendLog = true);
        void Cancel();
        void Update();
    }
}
