/*
 * Greets the user, then moves on to the home view. On enable it picks the greeting text and voice
 * line by whether the user has won before. DelayStart plays the welcome animation and text effect,
 * then switches screens about 3.3 s after enable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HiIAmKatScreen : UIScreen
{
    [SerializeField]
    private UITextEffect welcomeEffect;
    [SerializeField]
    private LocalisedText greetingText;
    [SerializeField]
    private string firstGreetingID;
    [SerializeField]
    private List<string> randomGreetingID;
    
    protected override void OnEnable()
    {   
        base.OnEnable();
        StartCoroutine( "DelayStart" );

        if (!GameData.DidFirstWin)
        {
            greetingText.Text = firstGreetingID;
            GameSetting.Instance.SoundController.PlayEfx("Hi_Kat");
        }
        else
        {
            // Random.Range with int bounds excludes the maximum, so any index from 0 to Count - 1
            // can be picked; the list needs at least one ID.
            greetingText.Text = randomGreetingID[ Random.Range(0, randomGreetingID.Count) ];
            GameSetting.Instance.SoundController.PlayEfx("Welcome_Back");
        } 
    }
    protected override void OnDisable()
    {
        base.OnDisable();

        // Started by name, so the running coroutine is the one stopped.
        StopCoroutine( "DelayStart" );
    }

    private IEnumerator DelayStart()
    {
        yield return new WaitForSeconds(0.3f);
        GameSetting.Instance.CharacterAnimator.SetTrigger("Welcome");
        welcomeEffect.Play(2.5f, 0.3f);
        yield return new WaitForSeconds(3f);
        GameSetting.Instance.MainUIController.SwitchScreen(AppStage.homeView);
    }
}
