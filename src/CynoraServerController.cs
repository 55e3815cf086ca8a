/*
 * Sends cash-out, transaction and user-profile records as JSON POST bodies to URLs from
 * serverSettings, and keeps transactions in a queue saved in GameData until the server accepts
 * them. PostTransaction adds to that queue and starts a send. A success removes the entry, and a
 * failure leaves it for CheckPendingRequest, which Update calls periodically and which resends
 * only the oldest entry. A cash-out is held in GameData.PendingPostCashOut only while its request
 * is open. The isCashout and isTransaction flags allow one routine of each kind at a time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

public class CynoraServerController : Singleton<CynoraServerController>
{
    public const string TIME_FORMAT = "yyyy-MM-dd HH-mm-ss";
    /// <summary>
    /// Counted in frames, not seconds: Update takes one off per frame, so a check runs every 1001
    /// frames, about 17 s at 60 fps.
    /// </summary>
    const float REFRESH_TIME = 1000f;

    [SerializeField]
    CynoraServerSettings serverSettings;

    /// <summary>
    /// Set while the matching routine runs; a routine started meanwhile exits at once without
    /// sending.
    /// </summary>
    bool isCashout = false;
    bool isTransaction = false;
    float refreshTime = REFRESH_TIME;

    void Start() { }
    void Update()
    {
        refreshTime -= 1;
        if (refreshTime < 0)
        {
            CheckPendingRequest();

            refreshTime = REFRESH_TIME;
        }
    }

    public void CheckPendingRequest()
    {
        // The stored cash-out is non-empty only while a request is open, so this resends one whose
        // routine was cut off, or starts a routine that exits at once if one is still running.
        if (HasPendingPostCashOut())
            PostCashOut(CashOutInfo.Parse(GameData.PendingPostCashOut));
        TransactionInfo transactionInfo = GetNextTransactionRequest();
        // Only the queue head is sent per check, so entries go out oldest first, at most one per
        // interval.
        if (transactionInfo != null)
            StartCoroutine("PostTransactionRoutine", transactionInfo);
    }

    public void PostCashOut(CashOutInfo cashOutInfo)
    {
        StartCoroutine("PostCashOutRoutine", cashOutInfo);
    }

    public void PostTransaction(TransactionInfo transactionInfo)
    {
        // Queued before sending so the entry survives a failed request or an app restart; if
        // another transaction routine is running, this start exits at once and the entry waits for
        // a later check.
        QueueTransactionRequest(transactionInfo);
        StartCoroutine("PostTransactionRoutine", transactionInfo);

        // The profile snapshot is not queued, so a failed post of it is only logged.
        UserProfileInfo userProfileInfo = new UserProfileInfo(TimeController.CurrentTime, SystemInfo.deviceUniqueIdentifier, CynoraController.CoinBalance);
        PostUserProfile(userProfileInfo);
    }

    public void PostUserProfile(UserProfileInfo userProfileInfo)
    {
        StartCoroutine("PostUserProfileRoutine", userProfileInfo);
    }

    bool HasPendingPostCashOut()
    {
        return !string.IsNullOrEmpty(GameData.PendingPostCashOut);
    }

    void QueueTransactionRequest(TransactionInfo transactionInfo)
    {
        List<TransactionInfo> requestList = LoadTransactionQueue();
        requestList.Add(transactionInfo);

        SaveTransactionQueue(requestList);
    }

    TransactionInfo GetNextTransactionRequest()
    {
        List<TransactionInfo> requestList = LoadTransactionQueue();
        return requestList.Count == 0 ? null : requestList[0];
    }

    void RemoveQueuedTransactionRequest(TransactionInfo transactionInfo)
    {
        List<TransactionInfo> requestList = LoadTransactionQueue();
        // Entries are matched by requestTime only, to the second as the queue stores it, so if two
        // share it, the first is removed. With no match, Find gives null and nothing is removed.
        requestList.Remove(requestList.Find(x => x.requestTime.ToString(TIME_FORMAT) == transactionInfo.requestTime.ToString(TIME_FORMAT)));

        SaveTransactionQueue(requestList);
    }

    List<TransactionInfo> LoadTransactionQueue()
    {
        List<TransactionInfo> requestList = new List<TransactionInfo>();

        // Writes an empty queue first so the parse below always finds the Transactions array.
        if (string.IsNullOrEmpty(GameData.PendingPostTransaction))
            SaveTransactionQueue(new List<TransactionInfo>());

        JSONObject jsonData = new JSONObject(GameData.PendingPostTransaction);
        // list[0] is the value of the first field, the Transactions array that
        // SaveTransactionQueue writes.
        jsonData = jsonData.list[0];

        foreach (JSONObject jsonObject in jsonData.list)
        {
            requestList.Add(TransactionInfo.Parse(jsonObject));
        }

        return requestList;
    }

    void SaveTransactionQueue(List<TransactionInfo> transactionInfoList)
    {
        JSONObject jsonData = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject jsonList = new JSONObject(JSONObject.Type.ARRAY);
        jsonData.AddField("Transactions", jsonList);

        foreach (TransactionInfo transactionInfo in transactionInfoList)
        {
            jsonList.Add(transactionInfo.ToJSON());
        }

        // The whole queue is rewritten on every save, as {"Transactions":[...]}.
        GameData.PendingPostTransaction = jsonData.ToString();
    }

    #region Coroutine

    IEnumerator PostCashOutRoutine(CashOutInfo cashOutInfo)
    {
        if (isCashout)
            yield break;

        isCashout = true;

        Debug.Log("Posting CashOut to server..." + cashOutInfo.ToJSON().ToString(true));
        // Stored before sending, so CheckPendingRequest can find it if the routine stops before
        // the reply.
        GameData.PendingPostCashOut = cashOutInfo.ToJSON().ToString();
        // Put sends the JSON as it is, where Post would URL-escape it; the method is then POST.
        using UnityWebRequest www = UnityWebRequest.Put(serverSettings.postCashOutURL, cashOutInfo.ToJSON().ToString());
        www.method = "POST";
        www.SetRequestHeader("content-type", "application/json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            Debug.Log("Form upload Fail!\n" + www.downloadHandler.text);
            // Cleared on an error reply as well, so that cash-out is not resent; listeners receive
            // false.
            GameData.PendingPostCashOut = string.Empty;
            onPostCashOutFinished(cashOutInfo, false);
        }
        else
        {
            Debug.Log("Form upload complete!\n" + www.downloadHandler.text);
            GameData.PendingPostCashOut = string.Empty;
            onPostCashOutFinished(cashOutInfo, true);
        }

        isCashout = false;
    }

    IEnumerator PostTransactionRoutine(TransactionInfo transactionInfo)
    {
        if (isTransaction)
            yield break;

        isTransaction = true;

        Debug.Log("Posting Transaction to server..." + transactionInfo.ToJSON().ToString(true));
        using UnityWebRequest www = UnityWebRequest.Put(serverSettings.postTransactionURL, transactionInfo.ToJSON().ToString());
        www.method = "POST";
        www.SetRequestHeader("content-type", "application/json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            Debug.Log("Form upload Fail!\n" + www.downloadHandler.text);
        }
        else
        {
            Debug.Log("Form upload complete!\n" + www.downloadHandler.text);
            // Only a successful reply dequeues; after a failure the entry stays at the head for
            // the next check.
            RemoveQueuedTransactionRequest(transactionInfo);
        }

        isTransaction = false;
    }


    /// <summary>
    /// No running flag here, so several profile posts can be open at once.
    /// </summary>
    IEnumerator PostUserProfileRoutine(UserProfileInfo userProfileInfo)
    {
        Debug.Log("Posting ProfileInfo to server..." + userProfileInfo.ToJSON().ToString(true));
        using UnityWebRequest www = UnityWebRequest.Put(serverSettings.postUserProfileURL, userProfileInfo.ToJSON().ToString());
        www.method = "POST";
        www.SetRequestHeader("content-type", "application/json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            Debug.Log("Form upload Fail!\n" + www.downloadHandler.text);
        }
        else
        {
            Debug.Log("Form upload complete!\n" + www.downloadHandler.text);
        }
    }

    #endregion

    /// <summary>
    /// The empty delegate lets the routine raise the event when nothing has subscribed.
    /// </summary>
    public static event Action<CashOutInfo, bool> onPostCashOutFinished = delegate { };
}
