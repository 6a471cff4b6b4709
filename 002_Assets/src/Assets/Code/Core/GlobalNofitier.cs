/*
 * A lazily created hub passes a global event id and its arguments to every subscriber of OnEvent.
 * GlobalEventArgs carries two integer arguments. EventResult is the answer type of a special
 * skill's CheckEvent.
 */
using System;

namespace Assets.Code.Core
{
    /// <summary>
    /// Sends the game's global events to everyone who listens.
    /// </summary>
    public class GlobalNofitier
    {
        private static GlobalNofitier _instance;

        public static GlobalNofitier Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GlobalNofitier();
                }
                return _instance;
            }
        }

        public event Action<GlobalEvent, GlobalEventArgs> OnEvent;

        public void Send(GlobalEvent eventId, GlobalEventArgs args = null)
        {
            if (args == null)
            {
                // A missing args becomes the one shared DefaultNothing instance. Handlers
                // therefore never get null, but a field written on that instance stays changed for
                // every later send that has no args.
                args = GlobalEventArgs.DefaultNothing;
            }
            // With no subscribers the event is simply dropped.
            if (OnEvent != null)
            {
                // Handlers run synchronously, in subscription order, and an exception in one of
                // them stops the ones after it.
                OnEvent(eventId, args);
            }
        }
    }

    public class GlobalEventArgs
    {
        public static readonly GlobalEventArgs DefaultNothing = new GlobalEventArgs();

        /// <summary>
        /// Send never fills EventId, because the id goes to handlers as a separate parameter.
        /// </summary>
        public GlobalEvent EventId;
        public int Arg0;
        public int Arg1;
    }

    public enum EventResult
    {
        NotConcern,
        Handle,
        Happen,
    }

    /// <summary>
    /// Task and achievement conditions are stored as these numbers:
    /// achievements count the events from 100 to 199, daily tasks those from CoinChange to CompleteClassic.
    /// </summary>
    public enum GlobalEvent
    {
        /// <summary>
        /// The values are explicit because stored task and achievement conditions refer to these
        /// numbers; renumbering a member would change what those stored conditions mean.
        /// </summary>
        GameLevelStartEvent = 1,
        GameReadyEvent = 2,
        GameStartEvent = 3,
        GamePauseEvent = 4,
        GamePauseUIEvent = 5,
        GameResumeEvent = 6,
        GameRebornEvent = 7,
        GameFinishingEvent = 8,
        GameFinishEvent = 9,
        InterruptGameEvent = 10,
        GameSkillPackEvent = 11,
        GameStateFuriousEvent = 12,

        GunChangedEvent = 20,
        GunReloadFinish = 21,
        GunShotCombo = 22,
        GunOneShotKill = 23,
        GunBulletDestroy = 24,
        BulletPenetrateExplode = 25,

        UIBackAction = 40,
        UIBottomCanvasHideEvent = 41,
        UIBottomCanvasShowEvent = 42,
        UITopCanvasHideEvent = 43,
        UITopCanvasShowEvent = 44,

        SpecialAchieveEvent = 100,
        DestroyCountEvent = 101,
        BulletUseCountEvent = 102,
        AttrUpCountEvent = 104,
        WeaponCountEvent = 105,
        DropGroundCountEvent = 106,

        /// <summary>
        /// The daily range has gaps: 201, 202, 209, 211, 212 and 213's neighbours are as listed, so
        /// a stored number such as 201 or 209 matches no member here.
        /// </summary>
        CoinChange = 200,
        DailyClassicRanpageEvent = 203,
        DailyArcadeFeverEvent = 204,
        DailyComboEvent = 205,
        DailyClassicNoMissEvent = 206,
        DailySkeetPerfectEvent = 207,
        DailyArcadeCombo5Event = 208,
        DailyClassicOneBloodTimeEvent = 210,
        DailyWatchAds = 213,
        CompleteClassic = 214,
    }
}
