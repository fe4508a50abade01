using System.Threading.Tasks;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows.UserReport
{
    /// <summary>
    /// Opens a page of one of the game's social network accounts in the browser (or the network's
    /// own app, when the system hands the link to it).
    /// </summary>
    public sealed class AppOrWebsiteOpener
    {
        private readonly string url;

        private AppOrWebsiteOpener(string url)
        {
            this.url = url;
        }

        public static AppOrWebsiteOpener Facebook(string page) => new AppOrWebsiteOpener("https://www.facebook.com/" + page);

        public static AppOrWebsiteOpener Instagram(string account) => new AppOrWebsiteOpener("https://www.instagram.com/" + account);

        public Task OpenAsync()
        {
            Application.OpenURL(url);
            return Task.CompletedTask;
        }
    }
}
