/*
 * Holds a device id, an integer amount and a request time, and converts them to and from a
 * JSONObject under three fixed keys; the time is written and parsed with the same
 * invariant-culture pattern.
 */
using System;
using System.Globalization;

public class TransactionInfo
{
    private const string KEY_REQUEST_TIME = "RequestTime";
    private const string KEY_DEVICE_ID = "DeviceID";
    private const string KEY_LYM_AMOUNT = "LymAmount";

    public TransactionInfo()
    {
        this.requestTime = new DateTime();
        this.deviceID = string.Empty;
        this.lymAmount = 0;
    }

    public TransactionInfo(DateTime requestTime, string deviceID, int lymAmount)
    {
        this.requestTime = requestTime;
        this.deviceID = deviceID;
        this.lymAmount = lymAmount;
    }

    public DateTime requestTime { get; private set; }
    public string deviceID { get; private set; }
    public int lymAmount { get; private set; }

    public JSONObject ToJSON()
    {
        JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);
        jsonObject.AddField(TransactionInfo.KEY_REQUEST_TIME, this.requestTime.ToString("yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture));
        jsonObject.AddField(TransactionInfo.KEY_DEVICE_ID, this.deviceID);
        jsonObject.AddField(TransactionInfo.KEY_LYM_AMOUNT, this.lymAmount);
        return jsonObject;
    }

    /// <summary>
    /// Wraps the text in a JSONObject and hands it to the other overload, so both share one field
    /// mapping.
    /// </summary>
    public static TransactionInfo Parse(string jsonText)
    {
        JSONObject transactionJson = new JSONObject(jsonText);
        return TransactionInfo.Parse(transactionJson);
    }

    public static TransactionInfo Parse(JSONObject transactionJson)
    {
        // Starts from the defaults and sets each property through its private setter; a mismatched
        // time text makes ParseExact throw FormatException, and the cast drops any fraction of the
        // amount.
        TransactionInfo transactionInfo = new TransactionInfo();

        transactionInfo.requestTime = DateTime.ParseExact(transactionJson.GetField(TransactionInfo.KEY_REQUEST_TIME).str, "yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture);
        transactionInfo.deviceID = transactionJson.GetField(TransactionInfo.KEY_DEVICE_ID).str;
        transactionInfo.lymAmount = (int)transactionJson.GetField(TransactionInfo.KEY_LYM_AMOUNT).n;

        return transactionInfo;
    }
}
