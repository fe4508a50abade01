/*
 * A 2D variant of the lootbox view, in which a sprite with its own animator stands in for the 3D
 * mesh until the box is collected. When the box becomes ready, the view either schedules an
 * automatic collect after a delay or shows a hint and waits. It waits when the resource reward of
 * the backpack daily quest would not fit in storage. StorageIsFull is exposed for UnityWeld
 * binding.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JetBrains.Annotations;
using strange.extensions.injector.api;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;
using UnityEngine.UI;
using UnityWeld.Binding;
using Lootbox = GalraLio.MyGym.Logic.Rewards.Lootboxes.Lootbox;
using Random= System.Random;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes {
	
	
	[Binding]
	public class Lootbox2DView : LootboxView, INotifyPropertyChanged {
		
		[SerializeField] [EditorAssigned] private Image _presenter;
		[EditorAssigned]
		[SerializeField] private List<TypedTexture> _textures2D;
		[SerializeField][EditorAssigned] private float _timeForAutoClaim = 3f;
		[SerializeField] [EditorAssigned] private Transform _storageFullHint;
		
		[Inject] public LogicQuests LogicQuests { get; set; }
		[Inject] public IStorage Storage { get; set; }
		
		private Animator _animator2D;
		
		private float _autoClaim;

		public event PropertyChangedEventHandler PropertyChanged;
		
		[Binding]
		public bool StorageIsFull {
			get {
				// This only applies once the box is ready. With no backpack daily quest the
				// nullable sum is null and the comparison yields false. Example: capacity 100 with
				// 90 stored and quest rewards summing 15 gives 15 > 10, so storage is full.
				if (IsReadyToCollect) {
					var dq = LogicQuests.DailyQuests.Quests.FirstOrDefault(quest =>
						quest.DailyQuestType.Equals(DailyQuestType.BackPack));
					var rewardAmount = dq?.RewardResource.Sum(entry => entry.Value);
					var freeSpaceInStorage = Storage.Capacity - Storage.CountTotal;
					return rewardAmount > freeSpaceInStorage;
				}
				
				return false;
			}
		}

		protected override void Awake() {
			base.Awake();
			if (_presenter == null) {
				_presenter = GetComponentInChildren<Image>();
			}
			// The animator must sit on the presenter's object, and it stays off until the box is
			// ready.
			_animator2D = _presenter.gameObject.GetComponent<Animator>();
			_animator2D.enabled = false;
		}

		public override void InitWith(Lootbox lootbox) {
			base.InitWith(lootbox);
			
			if (_presenter == null) {
				return;
			}
			
			SkinnedMeshRenderer.enabled = false;
			
			if (_textures2D.First(texture => Lootbox.Type.Equals(texture.Type))?.Texture is Texture2D tex) {
				_presenter.sprite = Sprite.Create(tex,
					new Rect(0.0f, 0.0f, tex.width, tex.height),
					new Vector2(0.5f, 0.5f));
			}
		}

		public override void SetIsReadyToCollect(bool value) {
			base.SetIsReadyToCollect(value);
			_animator2D.enabled = value;
			if (value) {
				if (StorageIsFull) {
					foreach (Transform child in _storageFullHint) {
						child.gameObject.SetActive(true);
					}
					_storageFullHint.gameObject.SetActive(true);
				} else {
					// Example: at Time.time 10 with the default 3 s delay, collection is due once
					// the time passes 13.
					_autoClaim = Time.time + _timeForAutoClaim;
				}
				_animator2D.Play(0);
			}
		}

		private void Update() {
			if (_autoClaim > 0f && (Time.time - _autoClaim) > 0f) {
				// Zero means nothing is scheduled. Clearing it first makes the auto-collect fire
				// only once, and a full storage at that moment cancels it.
				_autoClaim = 0f;
				if (!StorageIsFull) {
					TryCollect();
				}
			}
		}

		public override void TryCollect() {
			if (IsOpening || !IsReadyToCollect) {
				return;
			}
			
			// Swap the flat image back to the 3D mesh before the base collect runs.
			SkinnedMeshRenderer.enabled = true;
			_presenter.enabled = false;
			
			base.TryCollect();
		}

		public virtual void OnPropertyChanged(string propertyName) {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
