using UnityEngine;

/// <summary>
/// Adds a Tordavex menu entry for creating this asset, which holds the three POST endpoints.
/// </summary>
[CreateAssetMenu(fileName = "CynoraServerSettings", menuName = "Tordavex/CynoraServerSettings")]
public class CynoraServerSettings : ScriptableObject
{
    public string postCashOutURL;
    public string postTransactionURL;
    public string postUserProfileURL;
}
