// Stand-in for Unity Cloud User Reporting (Unity.Cloud.UserReporting, .Client, .Plugin): a report is built
// from what the game puts in it plus the device's platform and version; screenshots carry no picture, as
// nothing is drawn. There is no reporting service, so sending a report always ends unsent (success false).
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Cloud.UserReporting.Client;

namespace Unity.Cloud.UserReporting
{
    public struct UserReportNamedValue
    {
        public UserReportNamedValue(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public string Value { get; set; }
    }

    public struct UserReportAttachment
    {
        public UserReportAttachment(string name, string fileName, string contentType, byte[] data)
        {
            Name = name;
            FileName = fileName;
            ContentType = contentType;
            DataBase64 = Convert.ToBase64String(data);
        }

        public string Name { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public string DataBase64 { get; set; }
    }

    public struct UserReportScreenshot
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public string DataBase64 { get; set; }
    }

    public class UserReport
    {
        public string ProjectIdentifier { get; set; }
        public string Summary { get; set; }
        public UserReportScreenshot Thumbnail { get; set; }
        public List<UserReportScreenshot> Screenshots { get; set; } = new List<UserReportScreenshot>();
        public List<UserReportNamedValue> Fields { get; set; } = new List<UserReportNamedValue>();
        public List<UserReportNamedValue> Dimensions { get; set; } = new List<UserReportNamedValue>();
        public List<UserReportNamedValue> DeviceMetadata { get; set; } = new List<UserReportNamedValue>();
        public List<UserReportAttachment> Attachments { get; set; } = new List<UserReportAttachment>();
    }
}

namespace Unity.Cloud.UserReporting.Client
{
    public class UserReportingClient
    {
        private readonly List<UserReportScreenshot> screenshots = new List<UserReportScreenshot>();

        internal UserReportingClient(string projectIdentifier) { ProjectIdentifier = projectIdentifier; }

        public string ProjectIdentifier { get; }

        /// <summary>Queues a screenshot of the given size for the next report; it has no picture data.</summary>
        public void TakeScreenshot(int maximumWidth, int maximumHeight, Action<UserReportScreenshot> callback)
        {
            var shot = new UserReportScreenshot { Width = maximumWidth, Height = maximumHeight, DataBase64 = string.Empty };
            screenshots.Add(shot);
            callback?.Invoke(shot);
        }

        public void CreateUserReport(Action<UserReport> callback)
        {
            var report = new UserReport
            {
                ProjectIdentifier = ProjectIdentifier,
                Screenshots = new List<UserReportScreenshot>(screenshots),
                Thumbnail = new UserReportScreenshot { DataBase64 = string.Empty },
            };
            screenshots.Clear();
            report.DeviceMetadata.Add(new UserReportNamedValue("Platform", UnityEngine.Application.platform.ToString()));
            report.DeviceMetadata.Add(new UserReportNamedValue("Version", UnityEngine.Application.version));
            callback?.Invoke(report);
        }

        /// <summary>Nothing is uploaded: progress stays at zero and the report comes back unsent.</summary>
        public void SendUserReport(UserReport report, Action<float, float> progressCallback, Action<bool, UserReport> callback)
        {
            UnityEngine.Debug.Log($"[UserReporting] report '{report.Summary}' with {report.Attachments.Count} attachment(s) not sent: no reporting service");
            progressCallback?.Invoke(0f, 0f);
            callback?.Invoke(false, report);
        }
    }
}

namespace Unity.Cloud.UserReporting.Plugin
{
    public static class UnityUserReporting
    {
        private static UserReportingClient client;

        public static UserReportingClient CurrentClient => client ?? (client = new UserReportingClient(string.Empty));

        public static void Configure() => client = new UserReportingClient(string.Empty);
    }

    /// <summary>The per-frame pump of the reporting client; with nothing queued it ends at once.</summary>
    public class UnityUserReportingUpdater : IEnumerator
    {
        public object Current => null;
        public bool MoveNext() => false;
        public void Reset() { }
    }
}
