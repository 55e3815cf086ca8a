using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
#if UNITY_IOS
using UnityEngine.iOS;
#endif

public class InitController : Singleton<InitController>
{
    List<DataMigration> dataMigrations;

    protected override void Awake()
    {
        ZPlayerPrefs.Initialize("PLACEHOLDER_PASSWORD", "PLACEHOLDER_SALT");

        base.Awake();
    }

    // Use this for initialization
    void Start()
    {
        CheckDataMigration();
        GameData.LastAppVersion = Application.version;
    }

    // Update is called once per frame
    void Update()
    {
    }

    void InitDataMigration()
    {
        dataMigrations = new List<DataMigration>();

        dataMigrations.Add(new DataMigration_1_2_0());
    }

    void CheckDataMigration()
    {
        InitDataMigration();

        foreach (DataMigration dataMigration in dataMigrations)
        {
            dataMigration.CheckMigration(GameData.LastAppVersion, Application.version);
        }
    }
}
