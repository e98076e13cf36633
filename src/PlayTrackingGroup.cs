/*
 * Keeps per-player counters, flags and timestamps as child data under fixed ids, and runs a daily
 * timer that counts check-ins. checkNewDay starts the timer when it is idle. When the timer
 * finishes, the listener restarts it for whatever is left of the current day, increments the
 * check-in count and raises EndOfDayEvent, saying whether whole days were skipped. Other helpers
 * gate the review prompt by calendar day, limit offline-gold checks to one per five minutes, and
 * record played intros in a '|'-joined string.
 */
using System;
using UnityEngine;
using ralderix;

namespace IdleDefense
{	
	public class PlayTrackingGroup : DataGroup
	{
		const int SECONDS_DAY = 86400;
		/// <summary>
		/// The day length used both by the finish listener and by checkNewDay.
		/// </summary>
		static int secondsOfDay = SECONDS_DAY;
		IntegerData mBossKillCount;
		StringData mLastTimeCheckOffilneGold;
		TimerTask mDailyTimerTask;
		IntegerData mDailyCheckinCount;
		BoolData mPassHome;
		BoolData mStartTutorial;
		BoolData mPressedLike;
		FloatData mTotalMoneyInvest;
		StringData mLastTimeShowStarterPack;
		StringData mIntroHasPlayed;
		IntegerData mLostCount;
		IntegerData mTotalOpenedChest;
		BoolData mReviewed;
		BoolData mReviewedLater;
		StringData mLastTimeShowReview;
		public PlayTrackingGroup(int pId) : base(pId)
		{
			// The numbers are child ids within this group. Ids 0, 1 and 13 are not used here.
			mBossKillCount = addData<IntegerData>(IntegerData.create(2, 0));
			mLastTimeCheckOffilneGold = addData<StringData>(StringData.create(3, string.Empty));
			mPassHome = addData<BoolData>(BoolData.create(4, false));
			mStartTutorial = addData<BoolData>(BoolData.create(5, false));
			mDailyCheckinCount = addData<IntegerData>(IntegerData.create(6, 0));
			mDailyTimerTask = addData<TimerTask>(new TimerTask(7, RGame.getInstance().getTimerTaskManager()));
			mPressedLike = addData<BoolData>(BoolData.create(8, false));
			mTotalMoneyInvest = addData<FloatData>(FloatData.create(9, 0));
			mLastTimeShowStarterPack = addData<StringData>(StringData.create(10, string.Empty));
			mIntroHasPlayed = addData<StringData>(StringData.create(11, string.Empty));
			mLostCount = addData<IntegerData>(IntegerData.create(12, 0));
			mTotalOpenedChest = addData<IntegerData>(IntegerData.create(14, 0));
			mReviewed	= addData<BoolData>(BoolData.create(15,false));
			mReviewedLater = addData<BoolData>(BoolData.create(16,false));
			mLastTimeShowReview = addData<StringData>(StringData.create(17, string.Empty));

			// remainSeconds is zero or negative overrun. At -1000, the timer restarts at 85400
			// with no skip. At -100000, 86400 - 100000 is negative and checkCount is 100000 /
			// 86400 = 1, so the restart is 86400 - (100000 - 86400) = 72800 and skipDay is true.
			// The division is integral, so CeilToInt acts as a floor. The count rises by one
			// however many days passed.
			mDailyTimerTask.setTaskFinishListener((task, remainSeconds) => 
			{
				long realRemainSeconds = secondsOfDay + remainSeconds;
				int checkCount = Mathf.CeilToInt(Math.Abs(remainSeconds) / secondsOfDay);
				if(realRemainSeconds < 0)
				{
					realRemainSeconds = secondsOfDay - (Math.Abs(remainSeconds) - secondsOfDay * checkCount); 
				}
				mDailyTimerTask.start(realRemainSeconds);
				dailyCheckinCount++;
				RGame.getInstance().getEventDispatcher().raise(new EndOfDayEvent{ skipDay = checkCount > 0 });
				
			});

		}

		public int bossKillCount
		{
			get{ return mBossKillCount.getValue (); }
			set{ mBossKillCount.setValue (value); }
		}

		public int dailyCheckinCount
		{
			get{ return mDailyCheckinCount.getValue (); }
			set{ mDailyCheckinCount.setValue (value); }
		}

		public bool passHome
		{
			get{ return mPassHome.getValue (); }
			set{ mPassHome.setValue (value); }
		}
		public bool startTutorial
		{
			get{ return mStartTutorial.getValue (); }
			set{ mStartTutorial.setValue (value); }
		}
		public bool pressedLike
		{
			get{ return mPressedLike.getValue (); }
			set{ mPressedLike.setValue (value); }
		}
		public float totalMoneyInvest
		{
			get{ return mTotalMoneyInvest.getValue (); }
			set{ mTotalMoneyInvest.setValue (value); }
		}
		public string lastTimeShowStaterPack
		{
			get{ return mLastTimeShowStarterPack.getValue (); }
			set{ mLastTimeShowStarterPack.setValue (value); }
		}
		public string introHasPlayed
		{
			get{ return mIntroHasPlayed.getValue();}
			set{ mIntroHasPlayed.setValue (value);}
		}
		public int lostCount
		{
			get{ return mLostCount.getValue();}
			set{ mLostCount.setValue(value);}
		}

		public int  totalOpenedChest
		{
			get{ return mTotalOpenedChest.getValue();}
			set{ mTotalOpenedChest.setValue(value);}
		}
		public bool reviewed
		{
			get{ return mReviewed.getValue(); }
			set{ mReviewed.setValue (value); }
		}
		public bool reviewedLater
		{
			get{return mReviewedLater.getValue();}
			set{mReviewedLater.setValue(value);}
		}
		public string lastDayReview
		{
			get{ return mLastTimeShowReview.getValue();}
			set{ mLastTimeShowReview.setValue(value);}
		}
		/// <summary>
		/// Clears reviewedLater when the stored UTC day of month differs from today's; only the Day
		/// component is compared, not month or year. Every path returns the reviewed flag.
		/// </summary>
		public bool ShouldShowReivew()
		{
			if(reviewedLater && !string.IsNullOrEmpty(lastDayReview))
			{
				DateTime lastDate = DateTime.Parse(lastDayReview);
				int lastDay = lastDate.Day;
				int day = DateTime.UtcNow.Day;
				if(lastDay != day)
				{
					reviewedLater = false;
					return reviewed;
				}
			}
			
			return reviewed;
		}
		/// <summary>
		/// The time is stored with culture-dependent ToString, and ShouldShowReivew reads it back
		/// with DateTime.Parse.
		/// </summary>
		public void ReviewLater()
		{
			reviewedLater = true;
			lastDayReview = DateTime.UtcNow.ToString();
		}

		/// <summary>
		/// Acts only when the timer is idle. While it runs, day changes come from the finish
		/// listener instead.
		/// </summary>
		public void checkNewDay()
		{
			if(!mDailyTimerTask.isRunning())
			{
				dailyCheckinCount++;
				mDailyTimerTask.start(secondsOfDay);
				RGame.getInstance().getEventDispatcher().raise(new EndOfDayEvent{ skipDay = false });
				
			}
		}

		public TimerTask getDailyTimerTask()
		{
			return mDailyTimerTask;
		}
		/// <summary>
		/// Restarts the timer at the given seconds and saves it right away.
		/// </summary>
		public void setDailyTimer(long value)
		{
			mDailyTimerTask.start(value);
			mDailyTimerTask.save();
		}
		/// <summary>
		/// Returns true when no time is stored, when it fails to parse, or when more than 300
		/// seconds have passed; a true result also stamps the current time. A call 200 seconds
		/// after the last stamp returns false and leaves the stamp unchanged.
		/// </summary>
		public bool checkLastTimeCheckingOfflineGold()
		{
			string stringDatetime = mLastTimeCheckOffilneGold.getValue();
			DateTime timeValue = DateTime.MinValue;
			bool result = true;
			if(!string.IsNullOrEmpty(stringDatetime) && DateTime.TryParse(stringDatetime, out timeValue))
			{
				double seconds = (DateTime.UtcNow - timeValue).TotalSeconds;
				if(seconds > 300)
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			if(result)
			{
				mLastTimeCheckOffilneGold.setValue(DateTime.UtcNow.ToString());
			}
			return result;
		}

		/// <summary>
		/// Stamps the current time without the five-minute check.
		/// </summary>
		public void saveLastTimeCheckingOfflineGold()
		{
			mLastTimeCheckOffilneGold.setValue(DateTime.UtcNow.ToString());
		}

		public long getRemainSecondsOfDay()
		{
			return mDailyTimerTask.getRemainSeconds();
		}

		/// <summary>
		/// Appends entries as "|mode.intro": mode 1 with intro 2 adds "|1.2". Both this and
		/// IsIntroHasPlayed use a substring match on the whole string.
		/// </summary>
		public void addIntroToPlayedList(int pIntro, int pGameMode)
		{
			string format = string.Format("{0}.{1}", pGameMode, pIntro);
			string introsPlayed = mIntroHasPlayed.getValue();
			if(!introsPlayed.Contains(format))
			{
				introsPlayed = introsPlayed + "|"+ format;	
				mIntroHasPlayed.setValue(introsPlayed);
			}
		}
		public bool IsIntroHasPlayed(int pIntro, int pGameMode)
		{
			string format = string.Format("{0}.{1}", pGameMode, pIntro);
			string introsPlayed = mIntroHasPlayed.getValue();
			return introsPlayed.Contains(format);
		}
	}
}
