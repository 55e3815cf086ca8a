/*
 * Sends gameplay, screen, setting and session events to both Firebase Analytics and Unity
 * Analytics, with the same event name and parameter in each. Most counts and flags are read from
 * GameData, which also records which one-off events were already reported. During the first
 * launch, several events go out once under a tutorial_ name and under their plain name after that.
 * Awake reports the trial count left from the previous session before it bumps the session number
 * and clears the per-session counters. OnApplicationQuit sends the notification and home-quit
 * events, and ScreenDataUpdate keeps this and last session's screens for the notification event.
 */
using Dispatch;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsController : Singleton<AnalyticsController>
{
    /// <summary>
    /// False until the first ScreenDataUpdate call on this instance, which shifts screens between
    /// sessions instead of recording the given stage.
    /// </summary>
    private bool screenAnalyticsUpdated = false;

    #region Report Custom Events

    // use wallet page
    public void AccessWalletPage(bool byMenuButton)
    {
        // byMenuButton true gives wallet_page_by_menu, false gives wallet_page_by_balance.
        string evName = byMenuButton ? "wallet_page_by_menu" : "wallet_page_by_balance";

        Debug.Log("FireBaseLog => " + evName);

        FirebaseAnalytics.LogEvent(evName);
        Analytics.CustomEvent(evName);
    }

    // for streak counts
    public void StreakCount()
    {
        string evName = "streak_count";
        long count = 0;

        // When GameData has no SquatResult, count stays 0 and the event is still sent with counts
        // 0.
        if (GameData.SquatResult != null)
        {
            count = GameData.SquatResult.Count;
        }


        Debug.Log("FireBaseLog => " + evName + " / counts / " + count);
        FirebaseAnalytics.LogEvent(evName, "counts", count);
        Analytics.CustomEvent(evName, new System.Collections.Generic.Dictionary<string, object> { { "counts", count } });
    }

    // for squat existing counts, attemp , win
    public void SquatRoundCounts(AttempResult result)
    {
        string evName = string.Empty;
        long count = 0;

        // Start reports today's failures plus progress, so 2 failed and 3 won give rounds_totals
        // 5. Win and Fail report only their own tally.
        switch (result)
        {
            case AttempResult.Start:
                evName = "rounds_totals";
                count = GameData.DailyFailed + GameData.DailyProgress;
                break;

            case AttempResult.Win:
                evName = "rounds_win";
                count = GameData.DailyProgress;
                break;

            case AttempResult.Fail:
                evName = "rounds_fail";
                count = GameData.DailyFailed;
                break;

            // Any other value is only logged and nothing is sent.
            default:
                Debug.Log("Error on SquatRoundCounts");
                return;
        }
        Debug.Log("FireBaseLog => " + evName + " / squat_counts / " + count);
        FirebaseAnalytics.LogEvent(evName, "counts", count);
        Analytics.CustomEvent(evName, new System.Collections.Generic.Dictionary<string, object> { { "counts", count } });
    }

    //for Bralerel Counts
    public void BralerelCountEvent(int count)
    {
        string evName = "bralerel_counts";
        long countLong = count;

        // The first-event flag is recorded here but does not gate sending, so the event goes out
        // on every call.
        if (!GameData.DidReportFirstEvent(evName))
        {
            GameData.SetReportFirstEvent(evName);
        }

        Debug.Log("FireBaseLog => " + evName + " / counts / " + countLong);
        FirebaseAnalytics.LogEvent(evName, "counts", countLong);
        Analytics.CustomEvent(evName, new System.Collections.Generic.Dictionary<string, object> { { "counts", countLong } });

    }

    public void ScreenEvent(AppStage stage)
    {
        // Uses the enum member's name, so AppStage.homeView yields menu_homeView or
        // tutorial_homeView.
        ScreenEvent(stage.ToString());
    }

    public void CameraPermissionChoiceEvent(bool accept)
    {
        string evName = "tutorial_camera_permission";
        long countLong = GameData.WrongButtonClickCount;

        // Sent only while the flag is not yet recorded. Once it is set, later calls send nothing,
        // whether or not this is the first launch.
        if (!GameData.DidReportFirstEvent(evName))
        {
            GameData.SetReportFirstEvent(evName);

            Debug.Log("FireBaseLog => " + evName + " action :" + accept);
            FirebaseAnalytics.LogEvent(evName, "action", accept.ToString());
            Analytics.CustomEvent(evName, new System.Collections.Generic.Dictionary<string, object> { { "action", accept.ToString() } });

        }
    }

    public void CameraDeniedPageEvent(CameraDeniedPageAction action)
    {
        string evName = "camera_denied_page_action";
        string paramName = action.ToString();

        Debug.Log(evName + " " + paramName);
        FirebaseAnalytics.LogEvent(evName, "action", paramName);
        Analytics.CustomEvent(evName, new System.Collections.Generic.Dictionary<string, object> { { "action", paramName } });
    }

    // for allow to collect data
    public void AllowShareDataToggleEvent(bool isOn)
    {
        string eventName = "data_collect_setting_on";
        if (!isOn)
            eventName = "data_collect_setting_off";

        FirebaseAnalytics.LogEvent(eventName);
        Analytics.CustomEvent(eventName);
    }

    #region only report during first launch

    // for home view start time
    public void HomeStart(float time)
    {
        string evName = "home_start";
        string tutorialName = "tutorial_home_start";

        // During the first launch the first call becomes tutorial_home_start. Every other call,
        // and every call after the first launch is finished, uses home_start.
        if (!GameData.FirstLanuchFinish && !GameData.DidReportFirstEvent(tutorialName))
        {
            GameData.SetReportFirstEvent(tutorialName);
            evName = tutorialName;
        }

        // The float is widened to double, the type LogEvent takes for a floating parameter.
        double countLong = time;

        FirebaseAnalytics.LogEvent(evName, "time", countLong);
        Analytics.CustomEvent(evName, new System.Collections.Generic.Dictionary<string, object> { { "time", countLong } });

    }

    // for home view end time
    public void HomeQuit(float time)
    {
        string evName = "home_quit";
        string tutorialName = "tutorial_home_quit";

        if (!GameData.FirstLanuchFinish && !GameData.DidReportFirstEvent(tutorialName))
        {
            GameData.SetReportFirstEvent(tutorialName);
            evName = tutorialName;
        }

        double countLong = time;

        FirebaseAnalytics.LogEvent(evName, "time", countLong);
        Analytics.CustomEvent(evName, new System.Collections.Generic.Dictionary<string, object> { { "time", countLong } });
    }

    public void NotificationTriggeredEvent()
    {
        string evName = "local_notification_page";
        // Both stored screens are ints cast back to AppStage for readable names. A value with no
        // matching member prints as its number.
        string lastPage = ((AppStage)GameData.LastScreenOpenedLastSession).ToString();
        string newPage = ((AppStage)GameData.LastScreenOpenedThisSession).ToString();

        Debug.Log(evName + " " + newPage + " " + lastPage);

        FirebaseAnalytics.LogEvent(evName, new Parameter("new_page", newPage), new Parameter("last_page", lastPage));

        Analytics.CustomEvent(evName, new System.Collections.Generic.Dictionary<string, object> { { "new_page", newPage }, { "last_page", lastPage } });
    }

    public void TrialInOneSession(bool firstLanuch)
    {
        // Nothing is sent when no trials were counted in the session.
        if (GameData.TrialInSession == 0)
            return;

        string evName = ("trial_In_Session");
        string tutorialName = ("tutorial_Trial_In_Session");
        long countLong = GameData.TrialInSession;

        // firstLanuch is true when the session just ended was session 0, so the tutorial name is
        // used only for that first session's report.
        if (firstLanuch && !GameData.DidReportFirstEvent(tutorialName))
        {
            GameData.SetReportFirstEvent(tutorialName);
            evName = tutorialName;

        }

        FirebaseAnalytics.LogEvent(evName, "trial_counts", countLong);
        Analytics.CustomEvent(evName, new System.Collections.Generic.Dictionary<string, object> { { "trial_counts", countLong } });

    }

    // for report first event in first launch
    public void WrongButtonEvent()
    {
        string evName = "tutorial_WrongButton";
        long countLong = GameData.WrongButtonClickCount;

        if (!GameData.FirstLanuchFinish && !GameData.DidReportFirstEvent(evName))
        {
            GameData.SetReportFirstEvent(evName);

            Debug.Log("FireBaseLog => " + evName + " countLong :" + countLong);
            FirebaseAnalytics.LogEvent(evName, "press_counts", countLong);
            Analytics.CustomEvent(evName, new System.Collections.Generic.Dictionary<string, object> { { "press_counts", countLong } });
        }
    }

    // for each screen open
    public void ScreenEvent(string stageName)
    {
        string evName = "menu_" + stageName;
        string tutorialName = "tutorial_" + stageName;

        // Same one-off pattern as the other tutorial events, with a separate tutorial_ flag kept
        // per stage name.
        if (!GameData.FirstLanuchFinish && !GameData.DidReportFirstEvent(tutorialName))
        {
            GameData.SetReportFirstEvent(tutorialName);

            evName = tutorialName;
        }

        Debug.Log("FireBaseLog => " + evName);
        FirebaseAnalytics.LogEvent(evName);
        Analytics.CustomEvent(evName);
    }

    // for squat counts
    public void SquatCountEvent(int count)
    {
        string evName = "squat_counts";
        string tutorialName = "tutorial_squat_count";

        if (!GameData.FirstLanuchFinish && !GameData.DidReportFirstEvent(tutorialName))
        {
            GameData.SetReportFirstEvent(tutorialName);

            evName = tutorialName;
        }

        long countLong = count;

        FirebaseAnalytics.LogEvent(evName, "squat_counts", countLong);
        Analytics.CustomEvent(evName, new System.Collections.Generic.Dictionary<string, object> { { "squat_counts", countLong } });
    }

    // for squat start delay time
    public void DelayStartEvent(float time)
    {
        string evName = "squat_delays";
        string tutorialName = "tutorial_squat_delays";

        if (!GameData.FirstLanuchFinish && !GameData.DidReportFirstEvent(tutorialName))
        {
            GameData.SetReportFirstEvent(tutorialName);

            evName = tutorialName;
        }

        double countLong = time;

        FirebaseAnalytics.LogEvent(evName, "squat_delays", countLong);
        Analytics.CustomEvent(evName, new System.Collections.Generic.Dictionary<string, object> { { "squat_delays", countLong } });

    }

    // for hints start delay time
    public void HintsDelayStartEvent(float time)
    {
        string evName = "squat_hints_delays";
        string tutorialName = "tutorial_squat_hints_delays";

        if (!GameData.FirstLanuchFinish && !GameData.DidReportFirstEvent(tutorialName))
        {
            GameData.SetReportFirstEvent(tutorialName);

            evName = tutorialName;
        }

        double countLong = time;

        FirebaseAnalytics.LogEvent(evName, "squat_delays", countLong);
        Analytics.CustomEvent(evName, new System.Collections.Generic.Dictionary<string, object> { { "squat_delays", countLong } });

    }
    #endregion

    #endregion

    #region SetSession

    /// <summary>
    /// Order matters here. The previous session's TrialInSession must be sent before it is reset to
    /// 0, and SessionNumber is read before the increment so 0 marks that the first launch just
    /// ended.
    /// </summary>
    private void Awake()
    {
        SendLastSessionsAnalytics();

        GameData.SessionNumber++;
        GameData.TrialInSession = 0;
        GameData.AttemptInSession = 0;
    }

    private void SendLastSessionsAnalytics()
    {
        // A negative session number sends nothing.
        if (GameData.SessionNumber < 0)
            return;

        bool firstLanuch = false;
        if (GameData.SessionNumber == 0)
            firstLanuch = true;

        TrialInOneSession(firstLanuch);
    }

    #endregion

    public void ScreenDataUpdate(AppStage stage)
    {
        if (!screenAnalyticsUpdated)
        {
            screenAnalyticsUpdated = true;
            // The first call ignores stage: it moves this session's stored screen into the
            // last-session slot and zeroes the current one. Only later calls store the given stage
            // as its int value.
            GameData.LastScreenOpenedLastSession = GameData.LastScreenOpenedThisSession;
            GameData.LastScreenOpenedThisSession = 0;
        }
        else
        {
            GameData.LastScreenOpenedThisSession = (int)stage;
        }
    }

    private void OnApplicationQuit()
    {
        // The notification event is sent only for sessions that GameData marks as started by a
        // local notification.
        if (GameData.StartByLocalNotification)
        {
            NotificationTriggeredEvent();
        }


        // Time spent on home is Time.time minus GameSetting.ScreenStartTime, sent only when
        // quitting from the home view.
        if (GameSetting.Instance.AppStage == AppStage.homeView)
        {
            HomeQuit(Time.time - GameSetting.Instance.ScreenStartTime);
        }

    }

}
