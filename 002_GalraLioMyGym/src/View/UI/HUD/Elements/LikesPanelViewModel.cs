/*
 * View model for the gym likes panel, exposed to UnityWeld bindings through
 * INotifyPropertyChanged. At Start it asks the server for the gym owner's like count and whether
 * the player already liked the gym. Like toggles the liked state locally and adjusts the count.
 * Nothing is sent while the panel is open. On destroy, if the liked state differs from the one
 * loaded at Start, it dispatches GymLiked with the current count and calls LikeAsync once.
 */
using strange.extensions.mediation.impl;
using System.ComponentModel;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Rooms;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    using View = strange.extensions.mediation.impl.View;
    [Binding]
    public class LikesPanelViewModel : View, INotifyPropertyChanged
    {
        /// <summary>
        /// Injected properties raise PropertyChanged only when the assigned value differs from the
        /// current one.
        /// </summary>
        [Inject]
        public GymOwner GymOwner
        {
            get { return _GymOwner; }
            set
            {
                if (Equals(_GymOwner, value)) return;
                _GymOwner = value;
                OnPropertyChanged("GymOwner");
            }
        }

        [Inject]
        public GymLiked GymLiked
        {
            get { return _gymLiked; }
            set
            {
                if (Equals(_gymLiked, value)) return;
                _gymLiked = value;
                OnPropertyChanged("GymLiked");
            }
        }

        [Inject]
        public IServerApi ServerApi
        {
            get { return _serverApi; }
            set
            {
                if (Equals(_serverApi, value)) return;
                _serverApi = value;
                OnPropertyChanged("ServerApi");
            }
        }

        private GymOwner _GymOwner;
        private GymLiked _gymLiked;
        private IServerApi _serverApi;

        protected override async void Start()
        {
            base.Start();

            var res = await ServerApi.GetLikesAsync(GymOwner.Owner.ProfileId);

            // If the request fails, LikesAvailable stays false and the like fields keep their
            // defaults.
            if (!res.IsOk)
                return;

            // Order matters: setting AlreadyLiked to true adds one to Likes, so Likes must be
            // assigned afterwards. With Liked true and 5 likes from the server, the count goes 0,
            // then 1, then 5; the reverse order would show 6.
            AlreadyLiked = res.Result.Liked;
            // Baseline that OnDestroy uses to decide whether anything changed.
            _alreadyLikedOnStart = AlreadyLiked;
            Likes = res.Result.Likes;

            LikesAvailable = true;
        }  

        [Binding]
        public void Like()
        {
            // Goes through the AlreadyLiked setter, so each press raises or lowers the count by
            // one. Two presses return to the starting state.
            AlreadyLiked = !AlreadyLiked;
        }

        private bool _LikesAvailable;
        [Binding]
        public bool LikesAvailable
        {
            get { return _LikesAvailable; }
            set
            {
                if (_LikesAvailable == value) return;
                _LikesAvailable = value;
                OnPropertyChanged("LikesAvailable");
            }
        }

        private bool alreadyLiked;
        private bool _alreadyLikedOnStart; 

        [Binding]
        public bool AlreadyLiked
        {
            get { return alreadyLiked; }
            set
            {
                if (alreadyLiked == value) return;
                alreadyLiked = value;
                OnPropertyChanged("AlreadyLiked");

                // Only reached on a real change, because equal values return early above.
                if (alreadyLiked)
                    ++Likes;
                else
                    --Likes;
            }
        }

        private int likes;
        [Binding]
        public int Likes
        {
            get { return likes; }
            set
            {
                if (likes == value) return;
                likes = value;
                // HasLikes is computed from Likes, so its change is announced alongside Likes.
                OnPropertyChanged("HasLikes");
                OnPropertyChanged("Likes");
            }
        }

        [Binding]
        public bool HasLikes
        {
            get { return Likes > 0; }
        }

        protected override void OnDestroy()
        {
            // Only a net change is sent: one toggle sends once, while an even number of toggles
            // sends nothing.
            if (alreadyLiked != _alreadyLikedOnStart)
            {
                _gymLiked.Dispatch(new GymLikeData(Likes, GymOwner.Owner));
                // The returned task is not awaited.
                ServerApi.LikeAsync(GymOwner.Owner.ProfileId);
            }
            
            base.OnDestroy();
        }

        #region INotifyPropertyChanged

        [field: System.NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
