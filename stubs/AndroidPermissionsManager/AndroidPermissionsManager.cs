// Stand-in for AndroidPermissionsManager, the plugin that shows Android's permission dialog. The
// player's answer is the host's permission setting (grant by default), given on a later frame and
// remembered in the save folder, as Android remembers it for the installed app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class AndroidPermissionsManager
{
    /// <summary>What the player answers to the next dialog; the host's "permission grant|deny".</summary>
    public static bool Answer { get; private set; } = true;

    static string FilePath => Path.Combine(Application.persistentDataPath, "permissions.txt");

    /// <summary>Answers future dialogs, and changes an already given answer as the phone's settings page would.</summary>
    public static void SetAnswer(bool grant)
    {
        Answer = grant;
        Dictionary<string, bool> remembered = Load();
        foreach (string name in remembered.Keys.ToArray()) remembered[name] = grant;
        Save(remembered);
    }

    public static bool IsPermissionGranted(string permissionName) => Load().TryGetValue(permissionName, out bool granted) && granted;

    public static void RequestPermission(string[] permissionNames, Action<string> onGranted, Action<string> onDenied)
    {
        Debug.Log("permission dialog: " + string.Join(", ", permissionNames));
        Engine.RunNextFrame(() =>
        {
            Dictionary<string, bool> remembered = Load();
            foreach (string name in permissionNames)
            {
                remembered[name] = Answer;
                Save(remembered);
                if (Answer) onGranted(name); else onDenied(name);
            }
        });
    }

    static Dictionary<string, bool> Load()
    {
        var result = new Dictionary<string, bool>();
        if (!File.Exists(FilePath)) return result;
        foreach (string line in File.ReadAllLines(FilePath))
        {
            string[] parts = line.Split(' ');
            if (parts.Length == 2) result[parts[0]] = parts[1] == "granted";
        }
        return result;
    }

    static void Save(Dictionary<string, bool> remembered) =>
        File.WriteAllLines(FilePath, remembered.Select(p => p.Key + " " + (p.Value ? "granted" : "denied")));
}
