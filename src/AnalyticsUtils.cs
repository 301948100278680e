/*
 * Sends analytics events to Firebase and keeps the first and last day played in PlayerPrefs, so
 * each event can be tagged as coming from a new or a returning user. GameLoadManager's pause
 * handler calls LogPause and LogOpen. LogOpen counts a new session only when more than 30 minutes
 * have passed since the last recorded pause. ProcessLogOpen then sets the static userType, which
 * LogEvent and LogScreen append to their names. Day values are yyyymmdd integers, so comparing
 * them as numbers orders them by date.
 */
using UnityEngine;
using Firebase.Analytics;
using Lunar.Ads;

public class AnalyticsUtils
{
    public enum Event
    {
        Play,
        HighScore,
        Share,
        Rate,
        ShowBannerOk,
        ShowInterOk,
        ShowBannerFail,
        ShowInterFail,
        UseHint,
        ShowRewardedVideoX2,
        ShowRewardedVideoNormal,
        OpenGameInStore
    }

    public enum Screen
    {
        Menu,
        MainGame,
    }

    public enum UserType
    {
        User_New,
        User_Comeback
    }

    private const string LAST_DAY_PLAY_KEY = "LAST_TIME_PLAY_KEY";
    private const string FIRST_DAY_PLAY_KEY = "FIRST_DAY_PLAY_KEY";
    /// <summary>
    /// Starts far in the past, so the first LogOpen sees a gap of millions of minutes: it counts as
    /// a new session but is past the 10000-minute limit for reloading ad data.
    /// </summary>
    static System.DateTime pausedTime = new System.DateTime(1970, 1, 1);
    /// <summary>
    /// Set by ProcessLogOpen; until then LogPause records nothing and pausedTime keeps its initial
    /// value.
    /// </summary>
    static bool opened = false;
    static UserType userType = UserType.User_New;

    public static void LogScreen(Screen pScreen)
    {
        // There is no separator, so MainGame for a returning user becomes MainGameUser_Comeback;
        // the same text is passed as both screen name and screen class.
        FirebaseAnalytics.SetCurrentScreen(ScreenName(pScreen) + userType.ToString(), ScreenName(pScreen) + userType.ToString());
    }

    public static void LogEvent(Event pEvent)
    {
        // For example, Share from a new user is logged as Share_User_New.
        FirebaseAnalytics.LogEvent(string.Format("{0}_{1}", EventName(pEvent), userType.ToString()));
    }

    public static void LogLevel(int packId, int shapeId)
    {
        // The pack id is padded to two digits: pack 5 gives Play_05, pack 12 gives Play_12.
        string eventName = string.Format("{0}_{1:00}", EventName(Event.Play), packId);
        FirebaseAnalytics.LogEvent(eventName);
        Debug.LogError("Log Level Event: " + eventName);
    }
    
    public static void LogOpenGameInStore(int appIdInStore)
    {
        string eventName = string.Format("{0}_{1}", EventName(Event.OpenGameInStore), appIdInStore);
        FirebaseAnalytics.LogEvent(eventName);
    }

    public static void LogPause()
    {
        if (opened)
        {
            pausedTime = System.DateTime.Now;
        }
    }

    public static void LogOpen()
    {
        // Minutes beyond a 30-minute threshold: a resume 20 minutes after a pause gives -10 and
        // skips the open logging, while 45 minutes gives 15.
        double dTime = System.DateTime.Now.Subtract(pausedTime).TotalMinutes - 30.0d;

        if (dTime > 0)
        {
            ProcessLogOpen();
            // The ad data is reloaded only when the gap is under 10000 minutes, about a week, and
            // the login singleton reports a logged-in user.
            if (dTime < 10000)
            {
                if (Lunar.Playfab.PlayfabLogin.Instance.isLoggedIn)
                {
                    AdsDataLoader.Instance.ReloadMasterData();
                }
            }
        }

        // Runs after ProcessLogOpen on every call, so on the very first launch the first day is
        // still 0 while the open is being classified.
        LogFirstDay();
    }

    public static void LogFirstDay()
    {
        int firstDay = GetFirstDayPlay_YYYYMMDD();
        if (firstDay == 0)
        {
            SaveFirstDayPlay(Today_YYYYMMDD());
        }
    }

    private static void ProcessLogOpen()
    {
        opened = true;
        int lastDay = GetLastDayPlay_YYYYMMDD();

        if (lastDay == 0)
        {
            //not play - new user
            FirebaseAnalytics.LogEvent("OpenGame_NewUser");
            SaveDayPlay(Today_YYYYMMDD());

            userType = UserType.User_New;
        }
        else
        {
            // Only the first day itself counts as new; its day was saved by the first open.
            if (Today_YYYYMMDD() == GetFirstDayPlay_YYYYMMDD())
            {
                // first day play
                userType = UserType.User_New;

                FirebaseAnalytics.LogEvent("OpenGame_Onday");
            }
            else
            {
                int day = Today_YYYYMMDD();

                userType = UserType.User_Comeback;

                // A later day than the stored one counts as a comeback and moves the stored day
                // forward; the same day logs Onday without saving.
                if (lastDay < day)
                {
                    //comeback user
                    FirebaseAnalytics.LogEvent("OpenGame_ComebackUser");
                    SaveDayPlay(day);
                }
                else
                {
                    //play in day
                    FirebaseAnalytics.LogEvent("OpenGame_Onday");
                }
            }
        }

        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin);
    }

    static string ScreenName(Screen pScreen)
    {
        switch (pScreen)
        {
            case Screen.MainGame:
                return "MainGame";
        }
        return "Menu";
    }

    static string EventName(Event pEvent)
    {
        switch (pEvent)
        {
            default:
                return System.Enum.GetName(typeof(Event), pEvent);
        }
    }

    public static int GetLastDayPlay_YYYYMMDD()
    {
        return PlayerPrefs.GetInt(LAST_DAY_PLAY_KEY, 0);
    }

    public static void SaveDayPlay(int day)
    {
        PlayerPrefs.SetInt(LAST_DAY_PLAY_KEY, day);
        PlayerPrefs.Save();
    }

    private static int GetFirstDayPlay_YYYYMMDD()
    {
        return PlayerPrefs.GetInt(FIRST_DAY_PLAY_KEY, 0);
    }

    private static void SaveFirstDayPlay(int day)
    {
        PlayerPrefs.SetInt(FIRST_DAY_PLAY_KEY, day);
        PlayerPrefs.Save();
    }

    private static int Today_YYYYMMDD()
    {
        System.DateTime nowTime = System.DateTime.Now;
        // Computes year*10000 + month*100 + day; for example, month 3 and day 7 add 307 to the
        // year part.
        return ((nowTime.Year * 100) + nowTime.Month) * 100 + nowTime.Day;
    }
}
