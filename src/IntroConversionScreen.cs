/*
 * Shows, once at start, the player's previous balance from GameData beside the current
 * CynoraController coin balance; Update does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class IntroConversionScreen : MonoBehaviour
{
    [SerializeField] Text oldBalance;
    [SerializeField] Text newBalance;

    void Start()
    {
        newBalance.text = CynoraController.CoinBalance.ToString();
        oldBalance.text = GameData.OldBlance.ToString();
    }

    void Update()
    {
    }
}
