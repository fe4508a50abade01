/*
 * Shows a hint object while the pointer is held on this view and hides it after release, using
 * DOTween scale animations. Pressing pops the hint in over 0.45 s, but only if there is a BackPack
 * daily quest whose grade is below the configured max grade. Releasing waits 1 s, shrinks the hint
 * over 0.5 s, then deactivates it and clears the stored tween.
 */
using System.Linq;
using DG.Tweening;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.View.UI.DailyBonus;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.UI.DailyBonus
{
    using View = strange.extensions.mediation.impl.View;
    /// <summary>
    /// Activates content-help
    /// </summary>
    public class HintActivator : View, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField]
        [JetBrains.Annotations.EditorAssignedAttribute]
        private GameObject _hint;
        
        [Inject]
        public LogicQuests LogicQuests { get; set; }

        private Tween _tween;
        
        public void OnPointerDown(PointerEventData eventData)
        {
            //активируем только в том случае если есть активный квест на рюкзак и класс не прошел до конца
            var quest = LogicQuests.DailyQuests.Quests.FirstOrDefault(dailyQuest =>
                dailyQuest.DailyQuestType.Equals(Data.Quests.DailyQuest.DailyQuestType.BackPack) &&
                dailyQuest.Grade < Data.DataTables.instance.DailyQuestSettings
                    .GetConfig(Data.Quests.DailyQuest.DailyQuestType.BackPack).maxGrade);

            if (quest == null) return;

            if (!_hint) return;
            _hint.SetActive(true);
            var t = _hint.transform;
            // On a first press the scale starts from zero. If a tween is still stored, for example
            // on a press during the hide animation, the transform's tweens are killed and rewound
            // before the new pop-in.
            if (_tween == null)
                t.localScale = Vector3.zero;
            else
            {
                t.DOKill(false);
                t.DORewind(true);
            }
            _tween = t.DOScale(1, 0.45f).SetEase(Ease.OutBack);
        }
        
        public void OnPointerUp(PointerEventData eventData)
        { 
            if(!_hint) return;
            
            _tween = _hint.transform.DOScale(0f, 0.5f).SetDelay(1).SetEase(Ease.InBack);
            _tween.onComplete = () =>
            {
                _hint.SetActive(false);
                _tween = null;
            };
        }
    }
}
