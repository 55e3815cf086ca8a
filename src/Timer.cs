using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the time left in a round as mm:ss, rounded up to the whole second.
/// </summary>
public class Timer : MonoBehaviour
{
    [SerializeField] Text timerText;

    public void TimerUpdate(float secondsLeft)
    {
        timerText.text = Mathf.CeilToInt(Mathf.Max(0f, secondsLeft)).ToTimeFormat();
    }
}
