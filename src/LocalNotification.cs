using UnityEngine;

/// <summary>
/// Receives energy updates through the Singleton instance.
/// </summary>
public class LocalNotification : Singleton<LocalNotification>
{
    public void EnergyUpdated(float energy)
    {
    }
}
