/*
 * Wraps the Google Play Games platform for sign-in, leaderboards and achievements. newInstance
 * must run before getInstance returns anything but null; the constructor builds a default client
 * configuration, turns on debug logging, then initializes and activates the platform. The
 * one-argument signIn authenticates only when the local user is not yet signed in and routes the
 * result through signInCallback. That callback notifies the gameplay group, copies the player id
 * and name into Temp, and raises the static onLogin hook. The two-argument overload always
 * authenticates, calls onSignedIn on success and hands the result to its caller, without touching
 * Temp or onLogin.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using IdleDefense;

public class GPlayManager
{
    /// <summary>
    /// Null until newInstance runs; each call to newInstance replaces it and repeats the platform
    /// setup.
    /// </summary>
    private static GPlayManager mInstance;
    /// <summary>
    /// Raised only from signInCallback, with the authentication result, so callers of the
    /// two-argument signIn overload never see it.
    /// </summary>
    public static Action<bool> onLogin;

    public GPlayManager()
    {
        PlayGamesClientConfiguration lConfig = new PlayGamesClientConfiguration.Builder().Build();
        // Enable debugging output (recommended) Show Debug info
        PlayGamesPlatform.DebugLogEnabled = true;

        // Initialize and activate the platform
        PlayGamesPlatform.InitializeInstance(lConfig);
        // Activate makes this platform Social.Active, which the cast in signInCallback depends on.
        PlayGamesPlatform.Activate();
    }

    public static GPlayManager getInstance()
    {
        return mInstance;
    }
    public static void newInstance()
    {
        mInstance = new GPlayManager();
    }

    public void signIn(bool pSilent)
    {
        // When the user is already signed in, no authentication runs and onLogin is not raised;
        // only the cached id and name are refreshed.
        if (!isSignIn())
        {
            PlayGamesPlatform.Instance.Authenticate(signInCallback, pSilent);
        }
        else
        {
            Temp.loggedPlayServiceUserId = PlayGamesPlatform.Instance.GetUserId();
            Temp.loggedPlayServiceUserName = PlayGamesPlatform.Instance.GetUserDisplayName();
        }
    }

    public void signIn(bool pSilent, Action<bool> pCallback)
    {
        // Wraps the caller's callback so onSignedIn runs first and the caller then receives the
        // same success value, even on failure.
        Action<bool> lCallback = delegate (bool success)
        {
            if (success)
            {
                GameData.getInstance().getGamePlayGroup().onSignedIn();
            }
            pCallback(success);
        };

        PlayGamesPlatform.Instance.Authenticate(lCallback, pSilent);
    }

    public bool isSignIn()
    {
        return PlayGamesPlatform.Instance.localUser.authenticated;
    }

    public bool isAuthenticated()
    {
        return PlayGamesPlatform.Instance.IsAuthenticated();
    }

    public void signOut()
    {
        PlayGamesPlatform.Instance.SignOut();
    }

    private void signInCallback(bool success)
    {
        if (success)
        {
            GameData.getInstance().getGamePlayGroup().onSignedIn();
        }

        if (success)
        {
            ((PlayGamesPlatform)Social.Active).SetGravityForPopups(Gravity.TOP);
            Temp.loggedPlayServiceUserId = PlayGamesPlatform.Instance.GetUserId();
            Temp.loggedPlayServiceUserName = PlayGamesPlatform.Instance.GetUserDisplayName();
        }

        if (onLogin != null)
        {
            onLogin(success);
        }
    }

    public void postScore(long pScore, string pLeaderBoard, Action<bool> pCallback)
    {
        PlayGamesPlatform.Instance.ReportScore(pScore, pLeaderBoard, pCallback);
    }

    public void unlockAchievement(string pAchievementId, Action<bool> pCallback)
    {
        // This unlocks the achievement for the player.
        PlayGamesPlatform.Instance.UnlockAchievement(pAchievementId, pCallback);
    }

    public void showLeaderboard(string pLeaderboardId)
    {
        PlayGamesPlatform.Instance.ShowLeaderboardUI(pLeaderboardId);
    }
    public void showAchievement()
    {
        PlayGamesPlatform.Instance.ShowAchievementsUI();
    }
}
