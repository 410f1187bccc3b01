/*
 * Loads two scoring tables from the server once the API configuration is ready: a hashtable of
 * actions and an array of levels. Each load is independent and retries on a network or parse
 * error, up to a fixed number of times. Whichever load finishes second fires ScoreDataInited once
 * both flags are set. Action rewards read from the actions table, and a coroutine can use its
 * daily_reward entry to poll the user's reward state. When enough time has passed since the last
 * claim, the coroutine shows the reward message.
 */
using UnityEngine;
using System;
using System.Collections;
using HTTP;

public class ScoreDataManager : MonoBehaviour
{
    public static Hashtable actions;
    public static ArrayList levels;
    public static bool initedActions = false;
    public static bool initedLevels = false;
    //---
    public static int actionErrorCnt;
    public static int levelErrorCnt;
    private const int maxErrorCnts = 10;
    private const float errorTimerWait = 2;
    //---
    public delegate void ScoreDataInitedDelegate(int noUse);
    /// <summary>
    /// Invoked with a dummy argument once both tables have loaded. Start adds StartDailyRewardCheck
    /// to it.
    /// </summary>
    public static ScoreDataInitedDelegate ScoreDataInited = null;

    public static bool inited
    {
        get { return (initedActions && initedLevels); }
    }

    void Start()
    {
        actionErrorCnt = 0;
        levelErrorCnt = 0;
        // InitData must wait for LoadedAPI, because the request URLs come from
        // NetworkManager.GetAPIURL.
        NetworkManager.LoadedAPI += InitData;
        ScoreDataInited += StartDailyRewardCheck;
    }

    //------
    #region Helper Functions
    void ActionError()
    {
        // Allows the first attempt plus ten retries, two seconds apart. After that only a fatal
        // log is written, and initedActions stays false.
        if (actionErrorCnt < maxErrorCnts)
        {
            TimingManager.setTimeout(errorTimerWait, InitActions);
            actionErrorCnt++;
        }
        else
        {
            Log.Main.Fatal("Unable to load action data from server.");
        }
    }

    void LevelError()
    {
        if (levelErrorCnt < maxErrorCnts)
        {
            TimingManager.setTimeout(errorTimerWait, InitLevels);
            levelErrorCnt++;
        }
        else
        {
            Log.Main.Fatal("Unable to load level data from server.");
        }
    }

    void InitActions()
    {
        Request request = new Request("get", NetworkManager.GetAPIURL("scoreActions"));
        request.Send((r) =>
        {
            if (NetworkManager.Singleton.NetworkError(request, false))
            {
                ActionError();
                return;
            }
            // Being a network success is not enough. A body that is not a JSON object leaves
            // actions null and counts as a failure.
            actions = request.response.Object;
            if (actions == null)
            {
                Log.Main.Warning("Could not parse scoring actions!");
                ActionError();
                return;
            }
            initedActions = true;
            // This check makes only the second of the two loads to finish fire the event, because
            // inited needs both flags.
            if (inited)
            {
                if (ScoreDataInited != null)
                {
                    ScoreDataInited(0);
                }
            }
        });
    }

    void InitLevels()
    {
        Request request = new Request("get", NetworkManager.GetAPIURL("scoreLevels"));
        request.Send((r) =>
        {
            if (NetworkManager.Singleton.NetworkError(request, false))
            {
                LevelError();
                return;
            }
            // The levels payload must be a JSON array. Anything else yields null and goes through
            // the retry path.
            levels = request.response.Array;
            if (levels == null)
            {
                Log.Main.Warning("Could not parse scoring levels!");
                LevelError();
                return;
            }
            initedLevels = true;
            if (inited)
            {
                if (ScoreDataInited != null)
                {
                    ScoreDataInited(0);
                }
            }
        });
    }

    void InitData ()
    {
        InitLevels();
        InitActions();
    }

    #endregion Helper Functions

    //------
    #region XP Functions
    public static int GetRewardForAction(string action_name)
    {
        // Returns 0 until both tables have loaded, so callers get no reward rather than an
        // exception during startup.
        if (!inited)
            return 0;
        if (!actions.ContainsKey(action_name))
        {
            Log.Main.Warning("Action [" + action_name + "] does not exist.");
            return 0;
        }
        Hashtable action_det = (Hashtable)actions[action_name];
        // The stored value is cast to int directly, so points_rewarded must hold a boxed int.
        return (int)action_det["points_rewarded"];
    }
    #endregion XP Functions

    //------
    #region Daily Reward Functions
    void StartDailyRewardCheck(int not_used)
    {
        StartCoroutine(DailyRewardCheck());
    }

    IEnumerator DailyRewardCheck()
    {
        // Polls for the daily reward forever. It waits thirty seconds first, then reads its
        // settings from the daily_reward action entry, which must exist by then.
        yield return new WaitForSeconds(30f);

        string url = NetworkManager.GetAPIURL("user", "rewards");

        Hashtable daily_reward_info = (Hashtable)actions["daily_reward"];
        int reward_override_minutes = (int)daily_reward_info["reward_override_minutes"];
        bool give_reward;
        int poll_time = (int)daily_reward_info["poll_time_minutes"];
        // The config is in minutes and WaitForSeconds needs seconds. For example, 15 becomes 900.
        poll_time *= 60;
        while (true)
        {
            //check back later if....
            while (CameraManager.IsInTravelCamera() || DatabaseManager.IsOwnershipMomentActive())
            {
                yield return new WaitForSeconds(20f);
            }
            while (GUIStateManager.isTutorialActive
                || UserManager.MyUser.isGuest
                || GUIStateManager.BluActiveState == BluActiveStateEnum.GuestClickTutorial)
            {
                yield return new WaitForSeconds(600f);
            }

            Request reward_request = new Request("get", url);
            reward_request.Send();
            // Yielding null waits one frame per iteration until the request completes.
            while (!reward_request.isDone)
            {
                yield return null;
            }

            if (NetworkManager.Singleton.NetworkError(reward_request, false))
            {
                Log.Main.Error("Network Error checking for the daily reward.");
                yield return new WaitForSeconds(poll_time);
                continue;
            }
            Hashtable reward_hash = reward_request.response.Object as Hashtable;
            give_reward = false;
            // A missing response or a missing claimedAt field is treated as never claimed, so the
            // reward is offered.
            if ((reward_hash == null) || !reward_hash.ContainsKey("claimedAt"))
            {
                give_reward = true;
            }
            else
            {
                string time_string = (string)reward_hash["claimedAt"];
                if ((time_string != null) && (time_string.Length > 0))
                {
                    try
                    {
                        DateTime parsedTime = System.DateTime.Parse(time_string);
                        DateTime last_reward = parsedTime.ToLocalTime();
                        // Both times are converted to local time so that the subtraction compares
                        // like with like.
                        DateTime local_server_time = StartupObject.ServerTime.ToLocalTime();
                        TimeSpan ts = local_server_time.Subtract(last_reward);
                        // A positive override switches to a minute-based test against ts.TotalMinutes.
                        // Otherwise the reward needs ts.Days above 0, meaning at least 24 hours
                        // since the last claim.
                        if (reward_override_minutes > 0)
                        {
                            if (ts.TotalMinutes >= reward_override_minutes)
                            {
                                give_reward = true;
                            }
                        }
                        else
                        {
                            if (ts.Days > 0)
                            {
                                give_reward = true;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // An unparseable timestamp leaves give_reward false, so this cycle offers
                        // nothing and the next poll tries again.
                        Log.Main.Warning("Could not parse reward claimed time response: " + time_string);
                    }
                }
            }
            if (give_reward)
            {
                SideMessageManager.DailyReward();
            }
            yield return new WaitForSeconds(poll_time);
        }
    }
    #endregion Daily Reward Functions
}
