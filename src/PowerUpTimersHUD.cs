/*
 * Shows a countdown for each active power-up, keeping pairs of a UI root under mGrid and a
 * world-space PowerUpCoutdownShowV2 that follows it. The HUD listens for UsedPowerUpEvent while it
 * exists. When an event has a source, an icon flies from the source's position to the matching
 * timer or to the grid, and then checkTimers runs. checkTimers reads the timers of power-up types
 * 1, 2, 0 and 4 and sets up and shows a pair for each one with time left. A pair is found by type
 * first, then any inactive pair is reused, and only then is a new pair created.
 */
using System.Collections.Generic;
using UnityEngine;
using ralderix;
using UnityEngine.UI;

namespace IdleDefense
{
    public class PowerUpTimersHUD : MonoBehaviour
    {
        /// <summary>
        /// Upper bound, in seconds, on a flight time derived from distance.
        /// </summary>
        public const float MAX_FLYING_TIME = 2f;

        [SerializeField]
        private Transform mGrid;
        [SerializeField]
        private GameObject mRootForNonCanvasObj;
        [SerializeField]
        private PowerUpCoutdownShowV2 mCountdownPrefab;
        [SerializeField]
        private Image mFlyingIcon;

        /// <summary>
        /// Pool of UI and world-space pairs. A pair keeps its last powerUpType while inactive, so
        /// GetTimerShow can hand the same pair back for that type.
        /// </summary>
        private List<TimerShow> timersPowerUpShows = new List<TimerShow>();

        /// <summary>
        /// Links a UI root with its world-space countdown so both are shown and hidden together.
        /// </summary>
        public class TimerShow
        {
            public int powerUpType;
            public Transform canvasObj;
            public PowerUpCoutdownShowV2 nonCanvasObjs;

            public void SetActive(bool pValue)
            {
                canvasObj.SetActive(pValue);
                nonCanvasObjs.SetActive(pValue);
            }

            /// <summary>
            /// Passes the UI root as the object the countdown follows and hides when its timer
            /// ends.
            /// </summary>
            public void Setup(TimerTask pTimerTask, Sprite pIcon, int pPowerUpType)
            {
                powerUpType = pPowerUpType;
                nonCanvasObjs.setup(pTimerTask, pIcon, this.canvasObj);
            }
        }

        private RGame mRGame
        {
            get { return RGame.getInstance(); }
        }

        /// <summary>
        /// The listener is added in Start and removed in OnDestroy, both only when an RGame
        /// instance exists.
        /// </summary>
        private void Start()
        {
            if (mRGame != null)
            {
                mRGame.getEventDispatcher().addListener<UsedPowerUpEvent>(onUsedPowerUp);
            }
        }

        private void OnDestroy()
        {
            if (mRGame != null)
            {
                mRGame.getEventDispatcher().removeListener<UsedPowerUpEvent>(onUsedPowerUp);
            }
        }

        /// <summary>
        /// Shows a pair for each checked power-up that already has time left, with no flying icon.
        /// </summary>
        public void setUp()
        {
            checkTimers();
        }

        void onUsedPowerUp(UsedPowerUpEvent e)
        {
            // Without a source there is nothing to fly from, so the timers are refreshed at once.
            if (e.source != null)
            {
                mFlyingIcon.SetActive(true);
                mFlyingIcon.transform.position = CameraRenderer.instance.getCorrespondingPositionInUICamera(e.source);

                // Types 0 to 3 pick the flying sprite by name; any other type keeps the sprite
                // already set.
                switch (e.powerUpType)
                {
                    case 1:
                        mFlyingIcon.sprite = SpritesCollection.instance.GetPowerUpIcon("auto_skill");
                        break;

                    case 2:
                        mFlyingIcon.sprite = SpritesCollection.instance.GetPowerUpIcon("strength");
                        break;

                    case 3:
                        mFlyingIcon.sprite = SpritesCollection.instance.GetPowerUpIcon("offline_gold");
                        break;

                    case 0:
                        mFlyingIcon.sprite = SpritesCollection.instance.GetPowerUpIcon("speed_up");
                        break;
                }

                // Returns an empty TimerShow with a null canvasObj when no active pair matches;
                // the branch below uses that to tell that this type has no timer on screen yet.
                var currentTimerShow = GetCurrentTimerShow(e.powerUpType);

                if (currentTimerShow.canvasObj == null)
                {
                    // Flight time grows by 0.045 s per unit of distance, capped at
                    // MAX_FLYING_TIME; e.g. 20 units gives 0.9 s, while 60 units gives 2.7 s,
                    // capped to 2 s.
                    float distance1 = Vector2.Distance(mFlyingIcon.transform.position, mGrid.transform.position);
                    float flyingTime1 = distance1 * 0.045f;
                    flyingTime1 = flyingTime1 > MAX_FLYING_TIME ? MAX_FLYING_TIME : flyingTime1;

                    LeanTween.move(mFlyingIcon.gameObject, mGrid.transform, flyingTime1)
                        .setEase(LeanTweenType.easeInQuad)
                        .setOnComplete(() =>
                        {
                            // On landing, the star effect plays at the grid and checkTimers then
                            // creates the new timer.
                            CanvasFX.playStarMinimalFX(mGrid.transform.position);
                            mFlyingIcon.SetActive(false);
                            checkTimers();
                        });
                    return;
                }

                float distance = Vector2.Distance(mFlyingIcon.transform.position, currentTimerShow.canvasObj.position);
                float flyingTime = distance * 0.045f;
                flyingTime = flyingTime > MAX_FLYING_TIME ? MAX_FLYING_TIME : flyingTime;

                // An existing timer is reached in a fixed 0.25 s. The star effect plays at the
                // world countdown's icon centre, converted to UI camera space.
                LeanTween.move(mFlyingIcon.gameObject, currentTimerShow.canvasObj, .25f)
                    .setEase(LeanTweenType.easeInQuad)
                    .setOnComplete(() =>
                    {
                        var spawnPos = CameraRenderer.instance.getCorrespondingPositionInUICamera(currentTimerShow.nonCanvasObjs.iconCenter);
                        CanvasFX.playStarMinimalFX(spawnPos);
                        mFlyingIcon.SetActive(false);
                        checkTimers();
                    });
            }
            else
            {
                checkTimers();
            }
        }

        void checkTimers()
        {
            // Only types 1, 2, 0 and 4 are checked. A timer with no time left is not hidden here;
            // its own countdown hides it once the timer stops running.
            var powerUpGroup = GameData.getInstance().getPowerUpGroup();

            TimerTask powerUpTimer1 = powerUpGroup.getTimerTaskByType(1);
            TimerTask powerUpTimer2 = powerUpGroup.getTimerTaskByType(2);
            TimerTask powerUpTimer3 = powerUpGroup.getTimerTaskByType(0);
            TimerTask powerUpTimer4 = powerUpGroup.getTimerTaskByType(4);

            if (powerUpTimer1.getRemainSeconds() > 0)
            {
                var _TimerShow = GetTimerShow(1);
                // Each type pairs with its own named icon sprite. Setup reassigns the type, so a
                // reused inactive pair takes on the new type.
                _TimerShow.Setup(powerUpTimer1, SpritesCollection.instance.GetPowerUpIcon("i_powerup_ingame-02"), 1);
                _TimerShow.SetActive(true);
            }

            if (powerUpTimer2.getRemainSeconds() > 0)
            {
                var _TimerShow = GetTimerShow(2);
                _TimerShow.Setup(powerUpTimer2, SpritesCollection.instance.GetPowerUpIcon("i_powerup_ingame"), 2);
                _TimerShow.SetActive(true);
            }

            if (powerUpTimer3.getRemainSeconds() > 0)
            {
                var _TimerShow = GetTimerShow(0);
                _TimerShow.Setup(powerUpTimer3, SpritesCollection.instance.GetPowerUpIcon("i_powerup_ingame-03"), 0);
                _TimerShow.SetActive(true);
            }

            if (powerUpTimer4.getRemainSeconds() > 0)
            {
                var _TimerShow = GetTimerShow(4);
                _TimerShow.Setup(powerUpTimer4, SpritesCollection.instance.GetPowerUpIcon("i_powerup_ingame-04"), 4);
                _TimerShow.SetActive(true);
            }
        }

        /// <summary>
        /// Lookup order matters. A pair already tagged with this type comes first, active or not,
        /// so setting up a running timer again does not create a duplicate. Next comes any inactive
        /// pair, and only then a new prefab instance plus a root under mGrid.
        /// </summary>
        TimerShow GetTimerShow(int pPowerUpType)
        {
            for (int i = 0; i < timersPowerUpShows.Count; i++)
            {
                if (timersPowerUpShows[i].powerUpType == pPowerUpType)
                {
                    return timersPowerUpShows[i];
                }
            }

            for (int i = 0; i < timersPowerUpShows.Count; i++)
            {
                if (!timersPowerUpShows[i].canvasObj.gameObject.activeSelf)
                {
                    return timersPowerUpShows[i];
                }
            }

            // The countdown is instantiated without a parent because it lives in world space and
            // follows its root from Update.
            var newPowerUpShow = Instantiate(mCountdownPrefab).GetComponent<PowerUpCoutdownShowV2>();
            var newRoot = Instantiate(mRootForNonCanvasObj, mGrid);
            TimerShow _timerShow = new TimerShow()
            {
                powerUpType = pPowerUpType,
                canvasObj = newRoot.transform,
                nonCanvasObjs = newPowerUpShow
            };

            timersPowerUpShows.Add(_timerShow);
            return _timerShow;
        }

        /// <summary>
        /// Unlike GetTimerShow, this matches only active pairs and never creates one.
        /// </summary>
        TimerShow GetCurrentTimerShow(int pPowerUpType)
        {
            for (int i = 0; i < timersPowerUpShows.Count; i++)
            {
                if (timersPowerUpShows[i].canvasObj.gameObject.activeSelf
                    && timersPowerUpShows[i].powerUpType == pPowerUpType)
                {
                    return timersPowerUpShows[i];
                }
            }

            return new TimerShow();
        }
    }
}
