/*
 * On each start, decides whether a migration subclass should run for the update from the stored
 * previous version to the running one. Once it has run, a GameData first-event flag named after
 * migrationID keeps it from running again. Versions are compared as dotted numbers packed into one
 * integer, and ANY_VERSION works as a wildcard for lastVersion or targetVersion.
 */
using UnityEngine;

public enum VersionComparision
{
    Earlier,//target version is earlier than current version
    Same,
    Later,//target version is later than current version
}

public abstract class DataMigration
{
    protected static string ANY_VERSION = "0.0.0";

    private static string EVENT_PREFIX = "DataMigration_";

    protected abstract string lastVersion { get;}
    protected abstract string targetVersion { get;}
    protected abstract string migrationID { get;}

    protected abstract void MigrateData();
    string eventName { get { return EVENT_PREFIX + migrationID; } }

    public void CheckMigration(string previousVersion, string currentVersion)
    {
        Debug.Log("EncodeVersion: "+targetVersion + "->" +EncodeVersion(targetVersion));
        if (IsNeedMigrate(previousVersion, currentVersion))
        {
            MigrateData();
            GameData.SetReportFirstEvent(eventName);
        }
    }

    bool IsNeedMigrate(string previousVersion, string currentVersion)
    {
        // comparison1 checks targetVersion against the running version, comparison2 checks
        // lastVersion against the previous one.
        VersionComparision comparison1 = CompareVersion(targetVersion, currentVersion);
        VersionComparision comparison2 = CompareVersion(lastVersion, previousVersion);

        //different build type
        if (EncodeVersion(previousVersion) < 0)
        {
            return false;
        }
        else if (GameData.DidReportFirstEvent(eventName))
        {
            return false;
        }
        //no update necessary, same version
        else if (previousVersion == currentVersion)
        {
            return false;
        }
        else if (targetVersion == ANY_VERSION && lastVersion == ANY_VERSION)
        {
            Debug.LogError("Please set lastVersion and targetVersion.");
            return false;
        }
        else if (comparison1 != VersionComparision.Same && comparison2 != VersionComparision.Same)
        {
            // At least one side must match exactly; with neither matching, no migration runs.
            return false;
        }
        else if (comparison1 == VersionComparision.Same && comparison2 == VersionComparision.Same)
        {
            return true;
        }
        //after updating
        else if (comparison2 == VersionComparision.Same && targetVersion == ANY_VERSION)
        {
            return true;
        }
        //before updating
        else if (comparison1 == VersionComparision.Same && lastVersion == ANY_VERSION)
        {
            // E.g. lastVersion any, targetVersion 1.2.0, previous 1.1.0, current 1.2.0: only
            // comparison1 is Same, so this branch returns true.
            return true;
        }
        else
        {
            return false;
        }
    }

    public static VersionComparision CompareVersion(string version1, string version2)
    {
        // Plain string equality comes first, so "1.2" and "1.2.0" are not Same; they encode as
        // 1002 and 1002000, giving Earlier.
        if (version1 == version2)
        {
            return VersionComparision.Same;
        }

        if (EncodeVersion(version1) < EncodeVersion(version2))
        {
            return VersionComparision.Earlier;
        }

        return VersionComparision.Later;
    }

    static int EncodeVersion(string version)
    {
        int exponent = 1;
        int result = 0;

        string[] conponents = version.Split('.');

        // Each component, taken from the right, moves three decimal digits higher: "1.2.0" gives 0
        // + 2×1000 + 1×1000000 = 1002000. A component above 999 overlaps the next one, and a
        // non-numeric one makes int.Parse throw.
        for (int i = conponents.Length - 1; i >= 0; --i)
        {
            result += exponent * int.Parse(conponents[i]);
            exponent *= 1000;
        }

        return result;
    }
}
