/*
 * Migration that runs once when the running version is 1.2.0 and the stored previous version
 * differs; it only logs.
 */
using UnityEngine;

public class DataMigration_1_2_0 : DataMigration
{
    protected override string lastVersion { get { return ANY_VERSION; } }
    protected override string targetVersion { get { return "1.2.0"; } }
    protected override string migrationID { get { return "0.0.0->1.2.0"; } }

    protected override void MigrateData()
    {
        Debug.Log("MigrateData: " + migrationID);
    }
}
