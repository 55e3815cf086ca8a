/*
 * Builds metadata records about the device, session and squat progress and stores one per file
 * path as a JSON list in GameData.SavedMetadata, serialized with Newtonsoft.Json. Start fills the
 * fixed fields once through SetupMetadata, fetching the public IP on a worker thread. AddMetadatas
 * copies those fields, plus the current local time and counters, into a SaveData. Every method
 * reloads the list from GameData before changing it and writes it back, so savedMetadatas is only
 * a working copy. GetMetaDataPairs returns a record's fields as key-value strings, first creating
 * and saving the record if its path is missing.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;


/// <summary>
/// Fields are serialized under their own names, so renaming one changes the JSON keys and leaves
/// that field empty when older saved entries are read.
/// </summary>
public class SaveData{
    public string FilePath;

    public string LocalTime;
    public string SquatCount;
    
    public string AttemptInSession;
    
    public string AttemptInLifetime;
    
    public string IP;
    public string DeviceID;
    public string Device;
    
    public string OS;
    public string Language;
    public string BuildVersion;
    public string SessionNumber;
    public string Platform;
}

public class S3MetadataController : Singleton<S3MetadataController>
{

    public string FilePath;

    public string LocalTime { get { return DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss"); } }
    /// <summary>
    /// Squats done today are the daily target minus the squats remaining: with 20 and 5 it gives
    /// "15".
    /// </summary>
    public string SquatCount { get { return (GameSetting.Instance.DailySquatCount - GameSetting.Instance.MainUIController.SquatsRemainCount).ToString(); } }
    public string AttemptInSession { get { return (GameData.AttemptInSession  ).ToString(); } }
    public string AttemptInLifetime { get { return (GameData.AttemptInlifetime ).ToString(); } }
    /// <summary>
    /// Filled by the worker thread in SetupMetadata; a record made before that request finishes
    /// gets null here.
    /// </summary>
    public string IP;
    public string DeviceID;
    public string Device;
    public string OS;
    public string Language;
    public string BuildVersion;
    public string SessionNumber;
    public string Platform;

    List<SaveData> savedMetadatas;


    // Start is called before the first frame update
    void Start()
    {
        SetupMetadata();
        // systemMemorySize is in megabytes, so 1 GB or less counts as low memory; the flag is only
        // ever set true here.
        if(SystemInfo.systemMemorySize <= 1024){
            GameData.IsLowMemoryDevice = true;
        }
    }

    protected void SetupMetadata(){
        FilePath = "Nil";

        Device = SystemInfo.deviceModel;
        OS = SystemInfo.operatingSystem;
        DeviceID = SystemInfo.deviceUniqueIdentifier; 
        Language = Application.systemLanguage.ToString();
        BuildVersion = Application.version;
        SessionNumber = GameData.SessionNumber.ToString();
        Platform = Application.platform.ToString();

        // DownloadString is synchronous, so it runs on a worker thread and Start does not wait for
        // the reply. On failure IP keeps its previous value and the exception is only logged.
        System.Threading.Tasks.Task.Run(() => {
        try{
            IP = new System.Net.WebClient().DownloadString("http://checkip.amazonaws.com/");
            // Strips tabs and line breaks that the lookup service returns around the address.
            IP = System.Text.RegularExpressions.Regex.Replace(IP, @"\t|\n|\r", "");;
        }catch(Exception e){
            Debug.Log(e);
        }
        });
        
        
    }

    public void ClearCachedMetadata(){
        savedMetadatas = new List<SaveData>();
        GameData.SavedMetadata = JsonConvert.SerializeObject(savedMetadatas);
    }

    public SaveData AddMetadatas(string filePath){
        SaveData saveData = new SaveData(){
            FilePath = filePath,
            LocalTime= LocalTime,
            SquatCount= SquatCount,
            AttemptInSession= AttemptInSession,
            AttemptInLifetime= AttemptInLifetime,
            IP= IP,
            DeviceID= DeviceID,
            Device= Device,
            OS= OS,
            Language= Language,
            BuildVersion= BuildVersion,
            SessionNumber= SessionNumber,
            Platform = Platform
        };

        savedMetadatas = JsonConvert.DeserializeObject<List<SaveData>>(GameData.SavedMetadata);

        if(savedMetadatas == null){
           savedMetadatas =  new List<SaveData>(); 
        }

        // No duplicate check: adding the same path twice stores two entries.
        savedMetadatas.Add(saveData);

        GameData.SavedMetadata = JsonConvert.SerializeObject(savedMetadatas);


        return saveData;

    }

    public void RemoveMetadatas(string filePath){
        
        savedMetadatas = JsonConvert.DeserializeObject<List<SaveData>>(GameData.SavedMetadata);

        if(savedMetadatas == null){
            savedMetadatas =  new List<SaveData>();         
        }

        // Only the first match is removed. The break is needed because changing the list inside
        // foreach would make the next iteration throw. Nothing is saved when no entry matches.
        foreach(SaveData metaData in savedMetadatas){
            if(metaData.FilePath == filePath){
                savedMetadatas.Remove(metaData);

                GameData.SavedMetadata = JsonConvert.SerializeObject(savedMetadatas);
                break;
            }
        }
    }

    public Dictionary<string,string> GetMetaDataPairs(string filePath){

        SaveData saveData = new SaveData();
        bool hasFile = false;
        Dictionary<string, string> metaDataPairs = new Dictionary<string,string>(); 

        savedMetadatas = JsonConvert.DeserializeObject<List<SaveData>>(GameData.SavedMetadata);

        if(savedMetadatas == null){
            savedMetadatas =  new List<SaveData>();         
        }

        // No break, so with duplicate paths the last match is used, while RemoveMetadatas takes
        // the first.
        foreach( SaveData metaData in savedMetadatas){
            if(metaData.FilePath == filePath){
                saveData = metaData; 
                hasFile = true;
            }
        }

        if(!hasFile){
            // AddMetadatas also saves the new record, so asking about an unknown path stores it.
            saveData = AddMetadatas(filePath); 
        }
        
        metaDataPairs = new Dictionary<string,string>()
        {
            {"FilePath", saveData.FilePath },

            {"LocalTime", saveData.LocalTime },
            {"SquatCount", saveData.SquatCount },
            {"AttemptInSession", saveData.AttemptInSession },
            {"AttemptInLifetime", saveData.AttemptInLifetime },

            {"IP", saveData.IP },
            {"DeviceID", saveData.DeviceID },
            {"Device", saveData.Device },
            {"OS", saveData.OS },
            {"Language", saveData.Language },
            {"BuildVersion", saveData.BuildVersion },
            {"SessionNumber", saveData.SessionNumber },
            {"Platform", saveData.Platform}
        };
        
      return metaDataPairs;  
        
    }
}
