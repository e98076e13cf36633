// Stand-in for Google Play Games (namespaces GooglePlayGames and GooglePlayGames.BasicApi), a sign-in,
// leaderboard and achievement service, so a plain one: there is no Play account on this machine, so
// every sign-in answers not signed in (on the frame loop's next frame, as the service answers later,
// not inside the call), and scores and achievements are refused; the UIs show nothing.
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
	public enum Gravity
	{
		TOP,
	}

	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesLocalUser
	{
		public bool authenticated
		{
			get { return false; }
		}
	}

	public class PlayGamesPlatform : ISocialPlatform
	{
		public static bool DebugLogEnabled;

		public static PlayGamesPlatform Instance { get; private set; }

		public PlayGamesLocalUser localUser { get; } = new PlayGamesLocalUser();

		public static void InitializeInstance(PlayGamesClientConfiguration pConfiguration)
		{
			Instance = new PlayGamesPlatform();
		}

		public static PlayGamesPlatform Activate()
		{
			if (Instance == null)
			{
				Instance = new PlayGamesPlatform();
			}
			Social.Active = Instance;
			return Instance;
		}

		public void Authenticate(Action<bool> pCallback, bool pSilent)
		{
			Task.Factory.StartNew(() => pCallback(false), CancellationToken.None, TaskCreationOptions.None, MainThreadScheduler.instance);
		}

		public bool IsAuthenticated()
		{
			return false;
		}

		public string GetUserId()
		{
			return "";
		}

		public string GetUserDisplayName()
		{
			return "";
		}

		public void SignOut()
		{
		}

		public void SetGravityForPopups(Gravity pGravity)
		{
		}

		public void ReportScore(long pScore, string pLeaderboardId, Action<bool> pCallback)
		{
			pCallback(false);
		}

		public void UnlockAchievement(string pAchievementId, Action<bool> pCallback)
		{
			pCallback(false);
		}

		public void ShowLeaderboardUI(string pLeaderboardId)
		{
		}

		public void ShowAchievementsUI()
		{
		}
	}
}
