/*
 * Same three fields, keys and time pattern as TransactionInfo, written by ToJSON and read back by
 * Parse; only a string-input Parse exists here.
 */
using System;
using System.Globalization;

public class UserProfileInfo
{
    private const string KEY_REQUEST_TIME = "RequestTime";
    private const string KEY_DEVICE_ID = "DeviceID";
    private const string KEY_LYM_AMOUNT = "LymAmount";

    public UserProfileInfo()
    {
        // Defaults are DateTime.MinValue, an empty string and zero, which Parse then overwrites.
        this.requestTime = new DateTime();
        this.deviceID = string.Empty;
        this.lymAmount = 0;
    }

    public UserProfileInfo(DateTime requestTime, string deviceID, int lymAmount)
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
        jsonObject.AddField(UserProfileInfo.KEY_REQUEST_TIME, this.requestTime.ToString("yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture));
        jsonObject.AddField(UserProfileInfo.KEY_DEVICE_ID, this.deviceID);
        jsonObject.AddField(UserProfileInfo.KEY_LYM_AMOUNT, this.lymAmount);
        return jsonObject;
    }

    static public UserProfileInfo Parse(string jsonText)
    {
        JSONObject jsonObject = new JSONObject(jsonText);

        UserProfileInfo info = new UserProfileInfo();

        // The pattern must match the one in ToJSON, so a time part 09:30:00 is read from 09-30-00;
        // other text makes ParseExact throw FormatException.
        info.requestTime = DateTime.ParseExact(jsonObject.GetField(UserProfileInfo.KEY_REQUEST_TIME).str, "yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture);
        info.deviceID = jsonObject.GetField(UserProfileInfo.KEY_DEVICE_ID).str;
        // The cast truncates a fractional amount, so 7.5 becomes 7.
        info.lymAmount = (int)jsonObject.GetField(UserProfileInfo.KEY_LYM_AMOUNT).n;

        return info;
    }
}
