/*
 * Keeps a clock corrected against the HTTP Date header of public websites and uses it to recharge
 * an energy value kept in GameData. ServerTimeRoutine requests the URLs in turn and waits 3
 * seconds after each round. The first successful reply while no offset is held sets
 * deviceTimeOffset, and resuming from pause drops the offset so it is measured again. UpdateEnergy
 * credits the time since the last stored check, at Start and then periodically once server time is
 * in use.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class TimeController : Singleton<TimeController>
{
    /// <summary>
    /// Counted in frames, since Update takes one off per frame, giving a recharge check every 601
    /// frames.
    /// </summary>
    private const float autoSaveTime = 600;

    public static event Action<DateTime> onSystemTimeUpdated = delegate { };

    static DateTime currentServerTime;
    static TimeSpan deviceTimeOffset;
    static bool isUsingServerTime = false;
    /// <summary>
    /// Starts at 0, so the first Update already triggers a check.
    /// </summary>
    static float nextAutoSaveTime = 0;

    [SerializeField]
    string[] serverTimeURLs = new string[]
    {
        "https://www.microsoft.com",
        "https://yahoo.com/",
        "https://google.com/",
    };

    #region Properties

    public static bool IsUsingServerTime { get { return isUsingServerTime; } }

    public static DateTime CurrentTime
    {
        get
        {
            if (!isUsingServerTime)
                return DateTime.Now;
            // The offset is device time minus server time: for a device 5 minutes fast, the offset
            // is +5 min and CurrentTime takes those 5 minutes off.
            return DateTime.Now.Subtract(deviceTimeOffset);
        }
    }

    #endregion


    #region MonobehaveMethods

    void Start()
    {
        StartCoroutine("ServerTimeRoutine");

        string s = "LastServerTimeCheck";
        // With no check time stored yet, energy starts full at 3 and counting starts now.
        if (!PlayerPrefs.HasKey(s))
        {
            GameData.EnergyNow = 3;
            GameData.LastServerTimeCheck = CurrentTime;
        }
        // Runs before the routine's first reply can arrive, so CurrentTime here is device time
        // unless the static flag is still set.
        UpdateEnergy();
    }

    void Update()
    {
        nextAutoSaveTime -= 1;
        if (nextAutoSaveTime < 0)
        {
            nextAutoSaveTime = autoSaveTime;
            if (isUsingServerTime == true)
            {
                UpdateEnergy();
            }
        }
    }

    public override void OnDestroy()
    {
        this.StopCoroutine("ServerTimeRoutine");
        base.OnDestroy();
    }

    void OnApplicationPause(bool pause)
    {
        // NOTE: Force re-request for server time when resume from background to avoid being cheat by changing device time.
        if (pause == false)
        {
            isUsingServerTime = false;
        }
    }

    void OnEnergyChange(float energy)
    {
        LocalNotification.Instance.EnergyUpdated(energy);
    }

    #endregion

    #region Public Methods

    //Energy Method
    public void UseEnergy()
    {
        if (!GameSetting.Instance.IsStartWithoutEnergy)
        {
            GameData.EnergyNow--;
            // After a use, energy is at most 2: 3 gives 2, 2.5 gives 1.5, and 0.4 drops to −0.6
            // and is clamped to 0.
            GameData.EnergyNow = Mathf.Clamp(GameData.EnergyNow, 0f, 2f);
            OnEnergyChange(GameData.EnergyNow);
        }
    }

    public void GetBackEnergy()
    {
        if (!GameSetting.Instance.IsStartWithoutEnergy)
        {
            GameData.EnergyNow++;
            // A refund lands between 1 and 3: 0 gives 1, and 2.5 gives 3.
            GameData.EnergyNow = Mathf.Clamp(GameData.EnergyNow, 1f, 3f);
            OnEnergyChange(GameData.EnergyNow);
        }
    }

    public void UpdateEnergy()
    {
        TimeSpan timeDifference = CurrentTime - GameData.LastServerTimeCheck;
        // Elapsed seconds divided by recharge time gives energy gained. With 600 s recharge, 1200
        // s elapsed adds 2. The result stays within 0 to 3, also when the clock went back.
        GameData.EnergyNow = Mathf.Clamp(GameData.EnergyNow + (float)timeDifference.TotalSeconds / GameSetting.EnergyRechargeTime, 0f, 3f);
        // Moving the check time forward keeps the same interval from being counted twice.
        GameData.LastServerTimeCheck = CurrentTime;
        OnEnergyChange(GameData.EnergyNow);
    }

    #endregion

    #region Coroutine

    private IEnumerator ServerTimeRoutine()
    {
        while (true)
        {
            foreach (string serverTimeURL in serverTimeURLs)
            {
                using UnityWebRequest www = UnityWebRequest.Get(serverTimeURL);
                yield return www.SendWebRequest();

                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.Log(www.error);
                }
                else
                {
                    if (!isUsingServerTime)
                    {
                        string s = www.GetResponseHeader("date");
                        // With AssumeUniversal, the GMT value is converted to local time, so the
                        // offset compares two local clocks.
                        currentServerTime = DateTime.ParseExact(s,
                                                                "ddd, dd MMM yyyy HH:mm:ss 'GMT'",
                                                                System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat,
                                                                System.Globalization.DateTimeStyles.AssumeUniversal);

                        deviceTimeOffset = DateTime.Now - currentServerTime;

                        onSystemTimeUpdated(currentServerTime);
                        isUsingServerTime = true;
                        // Ends the round at the first successful measurement; once an offset is
                        // held, replies are ignored and every URL is requested each round.
                        break;
                    }
                }
            }

            yield return new WaitForSeconds(3);
        }
    }

    #endregion
}
