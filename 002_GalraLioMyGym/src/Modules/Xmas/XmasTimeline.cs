/*
 * Answers time-window questions about the Xmas event. It compares the Now value of the assigned
 * clock with three config dates: the event start, the soft end and the hard end. Both DateTime and
 * Config must be set before any property is read. Every window excludes its start moment and
 * includes its end moment.
 */
using strange.extensions.injector.api;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Xmas
{
    public class XmasTimeline
    {
        public IDateTime DateTime
        {
            get;
            set;
        }

        /// <summary>
        /// Должен быть инжектен до получения состояния таймлина
        /// </summary>
        public XmasTimelineConfig Config
        {
            get;
            set;
        }

        /// <summary>
        /// The app context passes null here, so Config stays unset until it is assigned later.
        /// </summary>
        public XmasTimeline(XmasTimelineConfig config)
        {
            Config = config;
        }

        #region										API

        /// <summary>
        /// Covers the time after the soft end, up to and including the hard end; a time exactly
        /// equal to SoftEndOfEvent is still outside this window.
        /// </summary>
        public virtual bool ItsTimeToUnpackGifts
        {
            get { return DateTime.Now > Config.SoftEndOfEvent && DateTime.Now <= Config.HardEndOfEvent ; }
        }

        public virtual bool ItsTimeToShowXmasTreeAndSanta
        {
            // Spans both of the other windows, from just after the start through the hard end.
            get { return DateTime.Now > Config.StartOfChristmasEvent && DateTime.Now <= Config.HardEndOfEvent; }
        }

        //Модифицировать Ивента и Джуса!
        public virtual bool ItsTimeToModifyQuestsRewards
        {
            // Same window as ItsTimeToPresentChristmassTreeTutorial and ItsTimeToReceiveGifts:
            // after the start, through the soft end.
            get { return DateTime.Now > Config.StartOfChristmasEvent && DateTime.Now <= Config.SoftEndOfEvent; }
        }

        public virtual bool ItsTimeToPresentChristmassTreeTutorial
        {
            get { return DateTime.Now > Config.StartOfChristmasEvent && DateTime.Now <= Config.SoftEndOfEvent; }
        }

        public bool TimeToUnpackGiftsIsOver
        {
            // Same test as IsEventEnded; both become true only once the hard end has passed.
            get { return DateTime.Now > Config.HardEndOfEvent; }
        }

        public bool IsEventStarted
        {
            get { return DateTime.Now > Config.StartOfChristmasEvent; }
        }

        public bool IsEventEnded
        {
            get { return DateTime.Now > Config.HardEndOfEvent; }
        }

        /// <summary>
        /// Checks does the opening of QuestXmas makes sense.
        /// </summary>
        public bool ItsTimeToReceiveGifts 
        {
			get { return DateTime.Now > Config.StartOfChristmasEvent && DateTime.Now <= Config.SoftEndOfEvent;}

        }
        #endregion
    }
}
