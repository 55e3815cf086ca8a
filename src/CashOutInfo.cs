/*
 * Holds one cash-out request (time, email, wallet address, device id and integer amount) and
 * converts it to and from a JSONObject under five fixed keys. ToJSON writes the time as text in a
 * fixed invariant-culture pattern, and Parse reads it back with the same pattern, so the two must
 * change together. Setters are private, so values come only from a constructor or from Parse.
 */
using System;
using System.Globalization;

public class CashOutInfo
{
    private const string KEY_REQUEST_TIME = "RequestTime";
    private const string KEY_EMAIL_ADDRESS = "EmailAddress";
    private const string KEY_WALLET_ADDRESS = "WalletAddress";
    private const string KEY_DEVICE_ID = "DeviceID";
    private const string KEY_LYM_AMOUNT = "LymAmount";

    public CashOutInfo()
    {
        // Defaults are DateTime.MinValue, empty strings and zero, which Parse then overwrites
        // field by field.
        this.requestTime = new DateTime();
        this.emailAddress = string.Empty;
        this.walletAddress = string.Empty;
        this.deviceID = string.Empty;
        this.lymAmount = 0;
    }

    public CashOutInfo(System.DateTime requestTime, string emailAddress, string walletAddress, string deviceID, int lymAmount)
    {
        this.requestTime = requestTime;
        this.emailAddress = emailAddress;
        this.walletAddress = walletAddress;
        this.deviceID = deviceID;
        this.lymAmount = lymAmount;
    }

    public DateTime requestTime { get; private set; }
    public string emailAddress { get; private set; }
    public string walletAddress { get; private set; }
    public string deviceID { get; private set; }
    public int lymAmount { get; private set; }

    public JSONObject ToJSON()
    {
        JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);
        // The time part uses dashes too, so 14:05:09 is written as 14-05-09.
        jsonObject.AddField(CashOutInfo.KEY_REQUEST_TIME, this.requestTime.ToString("yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture));
        jsonObject.AddField(CashOutInfo.KEY_EMAIL_ADDRESS, this.emailAddress);
        jsonObject.AddField(CashOutInfo.KEY_WALLET_ADDRESS, this.walletAddress);
        jsonObject.AddField(CashOutInfo.KEY_DEVICE_ID, this.deviceID);
        jsonObject.AddField(CashOutInfo.KEY_LYM_AMOUNT, this.lymAmount);
        return jsonObject;
    }

    static public CashOutInfo Parse(string jsonText)
    {
        JSONObject jsonObject = new JSONObject(jsonText);

        CashOutInfo info = new CashOutInfo();

        // ParseExact throws FormatException when the text does not match the pattern ToJSON
        // writes.
        info.requestTime = DateTime.ParseExact(jsonObject.GetField(CashOutInfo.KEY_REQUEST_TIME).str, "yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture);
        info.emailAddress = jsonObject.GetField(CashOutInfo.KEY_EMAIL_ADDRESS).str;
        info.walletAddress = jsonObject.GetField(CashOutInfo.KEY_WALLET_ADDRESS).str;
        info.deviceID = jsonObject.GetField(CashOutInfo.KEY_DEVICE_ID).str;
        // The cast drops any fraction, so a stored 12.9 becomes 12.
        info.lymAmount = (int)jsonObject.GetField(CashOutInfo.KEY_LYM_AMOUNT).n;

        return info;
    }
}
