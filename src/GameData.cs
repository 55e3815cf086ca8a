/*
 * Keeps the player's settings, counters and flags as static properties over ZPlayerPrefs. Each
 * property is bound to one fixed key and routed through a typed private getter and setter pair.
 * Getters migrate on demand: when ZPlayerPrefs lacks a key, the value is copied from Unity's plain
 * PlayerPrefs if present, otherwise the default is written, and only then is ZPlayerPrefs read. So
 * even a first read stores a value. LymBalance adds a one-time conversion of an older NumBalance
 * value into the current balance, reported as a coin transaction.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using Newtonsoft.Json;
using UnityEngine.UI;
using DG.Tweening;

public class GameData
{

    public static Action onMusicSettingUpdated;
    public static Action onSFXSettingUpdated;

    // ===================== PlayerPrefs ===================
    public static float EnergyNow
    {
        // Defaults to 0 when neither store has the key, and that 0 is then saved in ZPlayerPrefs
        // by the read itself.
        get
        {
            string PlayerPref_Key = "EnergyNow";

            return GetPlayerPref_Float(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "EnergyNow";

            SetPlayerPref_Float(PlayerPref_Key, value);
        }
    }
    
    /// <summary>
    /// Stored as a Json.NET date string rather than a number. It is the only property here that
    /// passes Encode false to the string helpers.
    /// </summary>
    public static DateTime LastServerTimeCheck
    {
        get
        {
            string PlayerPref_Key = "LastServerTimeCheck";

            // Reads only plain PlayerPrefs. The setter writes the same JSON to both the plain and
            // the encrypted store. The empty default, before any set, reads as the default time.
            return JsonConvert.DeserializeObject<DateTime?>(GetPlayerPref_String(PlayerPref_Key, string.Empty, false)) ?? new DateTime();
        }
        set
        {
            string PlayerPref_Key = "LastServerTimeCheck";

            SetPlayerPref_String(PlayerPref_Key, JsonConvert.SerializeObject(value), false);
        }
    }
    public static bool HomeViewStampUpdate
    {
        get
        {
            string PlayerPref_Key = "HomeViewStampUpdate";

            return GetPlayerPref_Bool(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "HomeViewStampUpdate";

            SetPlayerPref_Bool(PlayerPref_Key, value);
        }
    }
    public static List<int> SquatResult
    {
        get
        {
            // The key carries a Json suffix that the property name lacks; changing the string
            // leaves results saved under the old key unread.
            string PlayerPref_Key = "SquatResultJson";
            // Seeds an empty JSON array on first read, so the getter returns an empty list rather
            // than null. Because the key then exists in ZPlayerPrefs, GetPlayerPref_String never
            // looks in plain PlayerPrefs for this key.
            if (!ZPlayerPrefs.HasKey(PlayerPref_Key))
            {
                SetPlayerPref_String(PlayerPref_Key, JsonConvert.SerializeObject(new List<int>()));
            }
            // Deserializes a new list on every read, so adding to the returned list changes
            // nothing stored; the list must be assigned back through the setter.
            return JsonConvert.DeserializeObject<List<int>>(GetPlayerPref_String(PlayerPref_Key));
        }
        set
        {
            string PlayerPref_Key = "SquatResultJson";

            // A null list is serialized as the text null, which the getter then deserializes back
            // into null.
            SetPlayerPref_String(PlayerPref_Key, JsonConvert.SerializeObject(value));
        }
    }
    public static int DailyFailed
    {
        get
        {
            string PlayerPref_Key = "DailyFailed";

            return GetPlayerPref_Int(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "DailyFailed";

            SetPlayerPref_Int(PlayerPref_Key, value);
        }
    }
    public static int DailyProgress
    {
        get
        {
            string PlayerPref_Key = "DailyProgress";

            return GetPlayerPref_Int(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "DailyProgress";

            SetPlayerPref_Int(PlayerPref_Key, value);
        }
    }
    public static float LastAttempFinishTime
    {
        get
        {
            string PlayerPref_Key = "LastAttempFinishTime";

            return GetPlayerPref_Float(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "LastAttempFinishTime";

            SetPlayerPref_Float(PlayerPref_Key, value);
        }
    }
    public static int LastAttempPerfectCount
    {
        get
        {
            string PlayerPref_Key = "LastAttempPerfectCount";

            return GetPlayerPref_Int(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "LastAttempPerfectCount";

            SetPlayerPref_Int(PlayerPref_Key, value);
        }
    }
    public static int LastAttempGreatCount
    {
        get
        {
            string PlayerPref_Key = "LastAttempGreatCount";

            return GetPlayerPref_Int(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "LastAttempGreatCount";

            SetPlayerPref_Int(PlayerPref_Key, value);
        }
    }
    public static int LastAttempGoodCount
    {
        get
        {
            string PlayerPref_Key = "LastAttempGoodCount";

            return GetPlayerPref_Int(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "LastAttempGoodCount";

            SetPlayerPref_Int(PlayerPref_Key, value);
        }
    }

    public static bool IsLowMemoryDevice
    {
        get
        {
            string PlayerPref_Key = "IsLowMemoryDevice";

            return GetPlayerPref_Bool(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "IsLowMemoryDevice";

            SetPlayerPref_Bool(PlayerPref_Key, value);
        }
    }
    public static bool DidAllowDataCollection
    {
        get
        {
            string PlayerPref_Key = "DidAllowDataCollection";

            // Unlike most flags here this defaults to true, so a player with no stored choice
            // reads as having allowed it, and that true is saved on the first read.
            return GetPlayerPref_Bool(PlayerPref_Key, true);
        }
        set
        {
            string PlayerPref_Key = "DidAllowDataCollection";

            SetPlayerPref_Bool(PlayerPref_Key, value);
        }
    }
    
    public static int LastScreenOpenedLastSession
    {
        get
        {
            string PlayerPref_Key = "LastScreenOpenedLastSession";

            return GetPlayerPref_Int(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "LastScreenOpenedLastSession";

            SetPlayerPref_Int(PlayerPref_Key, value);
        }
    }
    public static int LastScreenOpenedThisSession
    {
        get
        {
            string PlayerPref_Key = "LastScreenOpenedThisSession";

            return GetPlayerPref_Int(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "LastScreenOpenedThisSession";

            SetPlayerPref_Int(PlayerPref_Key, value);
        }
    }

    public static bool StartByLocalNotification
    {
        get
        {
            string PlayerPref_Key = "StartByLocalNotification";

            return GetPlayerPref_Bool(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "StartByLocalNotification";

            SetPlayerPref_Bool(PlayerPref_Key, value);
        }
    }
    public static bool LastSessionByLocalNotification
    {
        get
        {
            string PlayerPref_Key = "LastSessionByLocalNotification";

            return GetPlayerPref_Bool(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "LastSessionByLocalNotification";

            SetPlayerPref_Bool(PlayerPref_Key, value);
        }
    }
    public static int LymBalance
    {
        get
        {
            // Runs a one-time conversion when ZPlayerPrefs has no LymBalance key yet; writing that
            // key at the end keeps it from running again.
            if (!ZPlayerPrefs.HasKey("LymBalance"))
            {
                // PlayerPrefs.GetInt returns 0 when NumBalance is absent. The raw old value is
                // kept under the OldBalance key through the OldBlance property.
                OldBlance = PlayerPrefs.GetInt("NumBalance");

                // Divides by ten, rounding up for positive values: 95 gives (95 + 9) / 10 = 10, 1
                // gives 1, and 0 gives 0. For negatives C# truncates toward zero, so -5 gives 4 /
                // 10 = 0.
                int blance = (OldBlance + 9) / 10;
                // Caps the converted amount, so an old balance of 5000 gives 500 before this check
                // and 100 after it.
                if (blance > 100)
                    blance = 100;
                // Only a positive converted amount sets the prompt flag and is reported through
                // CoinsTransaction; a zero result just stores 0.
                if (blance > 0)
                {
                    GameSetting.Instance.PromprtCynoraTriggered = true;
                    CynoraController.CoinsTransaction(blance, CoinsTransactionType.OldCoinConvers);
                }

                // Written after the transaction call, so if that call throws, the key stays absent
                // and the next read repeats the whole conversion.
                ZPlayerPrefs.SetInt("LymBalance", blance);
            }

            // Runs on every read, not just on conversion, so reading LymBalance always sets
            // NumBalance in plain PlayerPrefs to 0.
            PlayerPrefs.SetInt("NumBalance", 0);
            // Reads ZPlayerPrefs directly instead of using GetPlayerPref_Int. The key always
            // exists here because the branch above writes it when missing.
            return ZPlayerPrefs.GetInt("LymBalance");
        }
        set
        {
            string PlayerPref_Key = "LymBalance";

            // Writes only LymBalance and leaves NumBalance and OldBalance alone. Setting it before
            // any read also means the conversion in the getter never runs.
            SetPlayerPref_Int(PlayerPref_Key, value);
        }
    }

    public static int OldBlance
    {
        get
        {
            // The key is spelled OldBalance although the property is OldBlance; the key string,
            // not the property name, finds saved values.
            string PlayerPref_Key = "OldBalance";

            return GetPlayerPref_Int(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "OldBalance";

            SetPlayerPref_Int(PlayerPref_Key, value);
        }
    }
    public static int DateSteakStart
    {
        get
        {
            string PlayerPref_Key = "DateSteakStart";

            // Defaults to -1, so an unset value can be told apart from a stored 0.
            return GetPlayerPref_Int(PlayerPref_Key, -1);
        }
        set
        {
            string PlayerPref_Key = "DateSteakStart";

            SetPlayerPref_Int(PlayerPref_Key, value);
        }
    }
    public static int DateLastSquatDone
    {
        get
        {
            string PlayerPref_Key = "DateLastSquatDone";

            return GetPlayerPref_Int(PlayerPref_Key, -1);
        }
        set
        {
            string PlayerPref_Key = "DateLastSquatDone";

            SetPlayerPref_Int(PlayerPref_Key, value);
        }
    }
    public static float BGMLevel
    {
        get
        {
            string PlayerPref_Key = "BGMLevel";

            // Defaults to 1 when unset; as with the other getters, that default is saved on the
            // first read.
            return GetPlayerPref_Float(PlayerPref_Key, 1);
        }
        set
        {
            string PlayerPref_Key = "BGMLevel";

            SetPlayerPref_Float(PlayerPref_Key, value);
        }
    }
    public static float SFXLevel
    {
        get
        {
            string PlayerPref_Key = "SFXLevel";

            return GetPlayerPref_Float(PlayerPref_Key, 1);
        }
        set
        {
            string PlayerPref_Key = "SFXLevel";

            SetPlayerPref_Float(PlayerPref_Key, value);
        }
    }
    public static bool DailyDone
    {
        get
        {
            string PlayerPref_Key = "DailyDone";

            return GetPlayerPref_Bool(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "DailyDone";

            SetPlayerPref_Bool(PlayerPref_Key, value);
        }
    }
    public static bool DailyShared
    {
        get
        {
            string PlayerPref_Key = "DailyShared";

            return GetPlayerPref_Bool(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "DailyShared";

            SetPlayerPref_Bool(PlayerPref_Key, value);
        }
    }
    public static bool DidPromptCynora
    {
        get
        {
            string PlayerPref_Key = "DidPromptCynora";

            return GetPlayerPref_Bool(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "DidPromptCynora";

            SetPlayerPref_Bool(PlayerPref_Key, value);
        }
    }
    public static bool DidGoWallet
    {
        get
        {
            string PlayerPref_Key = "DidGoWallet";

            return GetPlayerPref_Bool(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "DidGoWallet";

            SetPlayerPref_Bool(PlayerPref_Key, value);
        }
    }
    
    public static string PendingPostCashOut
    {
        get
        {
            string PlayerPref_Key = "PendingPostCashOut";

            // Defaults to an empty string, which the first read also saves.
            return GetPlayerPref_String(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "PendingPostCashOut";

            SetPlayerPref_String(PlayerPref_Key, value);
        }
    }
    public static string PendingPostTransaction
    {
        get
        {
            string PlayerPref_Key = "PendingPostTransaction";

            return GetPlayerPref_String(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "PendingPostTransaction";

            SetPlayerPref_String(PlayerPref_Key, value);
        }
    }
    
    public static string SavedMetadata
    {
        get
        {
            string PlayerPref_Key = "SavedMetadata";

            return GetPlayerPref_String(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "SavedMetadata";

            SetPlayerPref_String(PlayerPref_Key, value);
        }
    }

    public static int SessionNumber
    {
        get
        {
            string PlayerPref_Key = "SessionNumber";

            // Also defaults to -1 rather than 0 when nothing is stored yet.
            return GetPlayerPref_Int(PlayerPref_Key, -1);
        }
        set
        {
            string PlayerPref_Key = "SessionNumber";

            SetPlayerPref_Int(PlayerPref_Key, value);
        }
    }
    public static int AttemptInlifetime
    {
        get
        {
            string PlayerPref_Key = "AttemptInlifetime";

            return GetPlayerPref_Int(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "AttemptInlifetime";

            SetPlayerPref_Int(PlayerPref_Key, value);
        }
    }
    public static int AttemptInSession
    {
        get
        {
            string PlayerPref_Key = "AttemptInSession";

            return GetPlayerPref_Int(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "AttemptInSession";

            SetPlayerPref_Int(PlayerPref_Key, value);
        }
    }
    public static int TrialInSession
    {
        get
        {
            string PlayerPref_Key = "TrialInSession";

            return GetPlayerPref_Int(PlayerPref_Key, -1);
        }
        set
        {
            string PlayerPref_Key = "TrialInSession";

            SetPlayerPref_Int(PlayerPref_Key, value);
        }
    }

    public static int LastLogin
    {
        get
        {
            string PlayerPref_Key = "LastLogin";

            return GetPlayerPref_Int(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "LastLogin";

            SetPlayerPref_Int(PlayerPref_Key, value);
        }
    }

    public static bool DidAccessPermssionDeniedPage
    {
        get
        {
            // The stored key drops the Access word from the property name; keep the key string as
            // is to read existing values.
            string PlayerPref_Key = "DidPermssionDeniedPage";

            return GetPlayerPref_Bool(PlayerPref_Key);
        }

        set
        {
            string PlayerPref_Key = "DidPermssionDeniedPage";

            SetPlayerPref_Bool(PlayerPref_Key, value);
        }
    }
    public static int WrongButtonClickCount
    {
        get
        {
            // Stored under WrongButtonCount, without the Click word of the property name.
            string PlayerPref_Key = "WrongButtonCount";

            return GetPlayerPref_Int(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "WrongButtonCount";

            SetPlayerPref_Int(PlayerPref_Key, value);
        }
    }

    public static bool DidAskForRating
    {
        get
        {
            // Stored under the shorter key DidRating.
            string PlayerPref_Key = "DidRating";

            return GetPlayerPref_Bool(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "DidRating";

            SetPlayerPref_Bool(PlayerPref_Key, value);
        }
    }

    public static bool DidFirstWin
    {
        get
        {
            string PlayerPref_Key = "DidFirstWin";

            return GetPlayerPref_Bool(PlayerPref_Key, false);
        }
        set
        {
            string PlayerPref_Key = "DidFirstWin";

            SetPlayerPref_Bool(PlayerPref_Key, value);
        }
    }

    public static bool IsFirstLanuch
    {
        get
        {
            string PlayerPref_Key = "IsFirstLanuch";

            // Defaults to true, so this reads as true until it is explicitly set to false.
            return GetPlayerPref_Bool(PlayerPref_Key, true);
        }
        set
        {
            string PlayerPref_Key = "IsFirstLanuch";

            SetPlayerPref_Bool(PlayerPref_Key, value);
        }
    }
    public static bool FirstLanuchFinish
    {
        get
        {
            string PlayerPref_Key = "FirstLanuchFinish";

            return GetPlayerPref_Bool(PlayerPref_Key, false);
        }
        set
        {
            string PlayerPref_Key = "FirstLanuchFinish";

            SetPlayerPref_Bool(PlayerPref_Key, value);
        }
    }

    public static int CoinsToClaim
    {
        get
        {
            // Stored under EarnCoinsTriggered, a key unlike the property name; keep it to read
            // existing values.
            string PlayerPref_Key = "EarnCoinsTriggered";

            return GetPlayerPref_Int(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "EarnCoinsTriggered";

            SetPlayerPref_Int(PlayerPref_Key, value);
        }
    }
    public static bool DidHomeViewCallToAction
    {
        get
        {
            string PlayerPref_Key = "DidHomeViewCallToAction";

            return GetPlayerPref_Bool(PlayerPref_Key);
        }
        set
        {
            string PlayerPref_Key = "DidHomeViewCallToAction";

            SetPlayerPref_Bool(PlayerPref_Key, value);
        }
    }
    
    public static string LastAppVersion
    {
        get
        {
            string PlayerPref_Key = "LastAppVersion";

            // When no value is stored in either place, this returns and saves the text -10.0.0.
            return GetPlayerPref_String(PlayerPref_Key, "-10.0.0");
        }
        set
        {
            string PlayerPref_Key = "LastAppVersion";

            SetPlayerPref_String(PlayerPref_Key, value);
        }
    }

    public static bool DidReportFirstEvent(string eventName)
    {
        // Builds one key per event name, so each event keeps its own flag; reading an unseen name
        // stores false for it.
        string PlayerPref_Key = $"DidReportFirstEvent_{eventName}";

        return GetPlayerPref_Bool(PlayerPref_Key);
    }

    public static void SetReportFirstEvent(string eventName)
    {
        string PlayerPref_Key = $"DidReportFirstEvent_{eventName}";

        // Only ever stores true; nothing in this class sets the flag back to false.
        SetPlayerPref_Bool(PlayerPref_Key, true);
    }

    public static void ClearSaveData()
    {
        // Calls only PlayerPrefs.DeleteAll, which removes every key in Unity's plain PlayerPrefs,
        // including the plain copy of LastServerTimeCheck.
        PlayerPrefs.DeleteAll();
    }

    // ====== Getter Setter
    private static bool GetPlayerPref_Bool(string key, bool defaultValue = false)
    {
        // Lookup order is ZPlayerPrefs, then plain PlayerPrefs, then the default. Whichever
        // supplies the value is written to ZPlayerPrefs before the final read.
        if (!ZPlayerPrefs.HasKey(key))
        {
            if (PlayerPrefs.HasKey(key))
            {
            Debug.Log($"Encoded : {key} {PlayerPrefs.GetString(key)}");
                // Legacy flags are read with GetString, so old booleans must be saved as text that
                // bool.Parse accepts; any other text throws FormatException.
                SetPlayerPref_Bool(key, bool.Parse(PlayerPrefs.GetString(key)));
            }
            else
            {
                SetPlayerPref_Bool(key, defaultValue);
            }
        }

        // A stored text that is not a valid boolean throws here rather than falling back to
        // defaultValue.
        return bool.Parse(ZPlayerPrefs.GetString(key));
    }
    private static void SetPlayerPref_Bool(string key, bool value)
    {
        // Booleans are kept as strings, not ints, written as True or False by bool.ToString.
        ZPlayerPrefs.SetString(key, value.ToString());
    }

    private static int GetPlayerPref_Int(string key, int defaultValue = 0)
    {
        // Same three-step lookup as the bool helper: an existing ZPlayerPrefs value wins, a plain
        // PlayerPrefs int is copied over, otherwise defaultValue is stored.
        if (!ZPlayerPrefs.HasKey(key))
        {
            if (PlayerPrefs.HasKey(key))
            {
                Debug.Log($"Encoded : {key} {PlayerPrefs.GetInt(key)}");
                // After this copy the plain PlayerPrefs entry stays in place but is no longer read
                // for this key.
                SetPlayerPref_Int(key, PlayerPrefs.GetInt(key));
            }
            else
            {
                SetPlayerPref_Int(key, defaultValue);
            }
        }

        return ZPlayerPrefs.GetInt(key);
    }
    private static void SetPlayerPref_Int(string key, int value)
    {
        ZPlayerPrefs.SetInt(key, value);
    }

    private static float GetPlayerPref_Float(string key, float defaultValue = 0)
    {
        // Works like the int helper, with the float default saved when neither store has the key.
        if (!ZPlayerPrefs.HasKey(key))
        {
            if (PlayerPrefs.HasKey(key))
            {
                Debug.Log($"Encoded : {key} {PlayerPrefs.GetFloat(key)}");
                SetPlayerPref_Float(key, PlayerPrefs.GetFloat(key));
            }
            else
            {
                SetPlayerPref_Float(key, defaultValue);
            }
        }

        return ZPlayerPrefs.GetFloat(key);
    }
    private static void SetPlayerPref_Float(string key, float value)
    {
        ZPlayerPrefs.SetFloat(key, value);
    }

    private static string GetPlayerPref_String(string key, string defaultValue = "", bool Encode = true)
    {
        // With Encode false, reading uses only plain PlayerPrefs and seeds it with defaultValue.
        // ZPlayerPrefs is neither read nor migrated in that case.
        if (!Encode)
        {
            if (!PlayerPrefs.HasKey(key))
                PlayerPrefs.SetString(key, defaultValue);
            return PlayerPrefs.GetString(key);
        }
        // With Encode true, a plain value is copied into ZPlayerPrefs once, and after that the
        // plain entry is not consulted again.
        if (!ZPlayerPrefs.HasKey(key))
        {
            if (PlayerPrefs.HasKey(key))
            {
                Debug.Log($"Encoded : {key} {PlayerPrefs.GetString(key)}");
                SetPlayerPref_String(key, PlayerPrefs.GetString(key));
            }
            else
            {
                SetPlayerPref_String(key, defaultValue);
            }
        }

        return ZPlayerPrefs.GetString(key);
    }
    private static void SetPlayerPref_String(string key, string value, bool Encode = true)
    {
        // With Encode false the value goes to plain PlayerPrefs and, since there is no else
        // branch, also to ZPlayerPrefs. With Encode true only ZPlayerPrefs is written.
        if (!Encode)
        {
            PlayerPrefs.SetString(key, value);
        }
        ZPlayerPrefs.SetString(key, value);
    }
}
