/*
 * Drives the character's Animator, the background transitions, and the ball and effect objects
 * reached through GameSetting.Instance. Each frame, Update picks a game-view or home-view routine
 * by app stage, then rescales the ball to the remaining squat count. In the game view it compares
 * the squat clip's progress with the detected player position and eases the clip's speed
 * multiplier so the character keeps pace with the player. OnEndGame starts a win or fail coroutine
 * that ends by setting GameSetting.AfterGameAnimationDone. OnBackToResultPage then undoes that
 * state and switches back to the home background.
 */
using Dispatch;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimationController : MonoBehaviour
{
    /// <summary>
    /// Trigger names for the random home idle poses. All three are reset before one is set.
    /// </summary>
    private static readonly string[] homePoses = new string[3]
    {
        "Home1",
        "Home2",
        "Home3"
    };

    private static readonly string[] resultWinPoses = new string[4]
    {
        "Success0",
        "Success1",
        "Success2",
        "Success3"
    };

    [Header("Squat action setting")]
    [SerializeField] protected float speed = 1.5f;
    [SerializeField] protected float smoothness = 0.7f;

    [Header("Home idle pose setting")]
    [SerializeField] protected float homePoseCooltimeMin = 6f;
    [SerializeField] protected float homePoseCooltimeMax = 10f;
    /// <summary>
    /// -1 means no pose has been scheduled yet.
    /// </summary>
    private float nextHomePose = -1f;
    /// <summary>
    /// -1 matches no real count, so the first UpdateBallSize call always tweens.
    /// </summary>
    private int updatedSquatCount = -1;

    /// <summary>
    /// Both values lie in 0..1 and are compared by UpdateSpeed: the player's progress and the
    /// clip's progress through the current squat half.
    /// </summary>
    private float userPosition;
    private float animatorPosition;

    public bool ChangeBackgroundReady
    {
        // True once the game background's current state has played to its end at least once,
        // because normalizedTime reaches 1 at that point.
        get { return GameSetting.Instance.GameSceneHandler.GameBackground.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f; }
    }

    private Animator characterAnimator
    {
        get { return GameSetting.Instance.CharacterAnimator; }
    }

    /// <summary>
    /// Set by the win coroutine and read by OnBackToResultPage to restore the normal ball and
    /// character.
    /// </summary>
    private bool winTriggered = false;

    // Update is called once per frame
    void Update()
    {
        if (GameSetting.Instance.AppStage == AppStage.gameView && characterAnimator.isActiveAndEnabled)
        {
            GameViewAnimationUpdate();
        }

        if (GameSetting.Instance.AppStage == AppStage.homeView && characterAnimator.isActiveAndEnabled)
        {
            HomeViewAnimationUpdate();
        }

        // Runs in every stage, but only tweens when the count changes.
        UpdateBallSize(GameSetting.Instance.MainUIController.SquatsRemainCount);
    }

    public void FaceChange(int level = 0)
    {
        // Levels at or above the number of face textures are ignored, leaving the face unchanged.
        if (GameSetting.Instance.CurrentCharacter.CharacterFaceTexture.Count <= level)
            return;

        GameSetting.Instance.CurrentCharacter.CurrentFaceLevel = level;
        GameSetting.Instance.CurrentCharacter.SkinnedMeshRenderer.material.mainTexture = GameSetting.Instance.CurrentCharacter.CharacterFaceTexture[level];
    }

    public void ShowCoins()
    {
        GameSetting.Instance.CurrentCharacter.CoinsAnimation.gameObject.SetActive(true);

    }

    // change back from success animation
    public void HideSkeleton()
    {
        GameSetting.Instance.CurrentCharacter.NormalCharacter.gameObject.SetActive(true);
        GameSetting.Instance.CurrentCharacter.CoinsAnimation.gameObject.SetActive(false);
        characterAnimator.SetTrigger("Back");
    }

    public void PlayResultFail()
    {
        GameSetting.Instance.AnimationController.FaceChange(0);
        GameSetting.Instance.CharacterAnimator.SetTrigger("Fail0");
    }

    public void PlayResultSuccess()
    {
        // Random.Range with ints excludes the maximum, so pose is 0 to 3.
        int pose = Random.Range(0, resultWinPoses.Length);
        GameSetting.Instance.CharacterAnimator.SetTrigger(resultWinPoses[pose]);
    }

    public void OnSquatGoing(float speed)
    {
        // Clearing the opposite trigger stops a stale pending one from firing after this one.
        characterAnimator.ResetTrigger("SquatUp");
        characterAnimator.SetTrigger("SquatDown");
        characterAnimator.SetFloat("SquatMultiplier", speed);
    }

    public void OnSquatBack(float speed)
    {
        characterAnimator.ResetTrigger("SquatDown");
        characterAnimator.SetTrigger("SquatUp");
        characterAnimator.SetFloat("SquatMultiplier", speed);
    }

    public void ResetSpeed()
    {
        characterAnimator.SetFloat("SquatMultiplier", 1);
    }

    public void OnEndGame(bool win)
    {
        // Pending squat triggers are cleared so none of them fires during the finish animation.
        characterAnimator.ResetTrigger("Squat");
        characterAnimator.ResetTrigger("SquatDown");
        characterAnimator.ResetTrigger("SquatUp");
        if (win)
        {
            StartCoroutine(PlayWinGameAnimations());
        }
        else
        {
            StartCoroutine(PlayFailGameAnimations());
        }
    }

    public void ChangeToGameBackground()
    {
        GameSetting.Instance.GameSceneHandler.HomeBackground.SetTrigger("Play");
        GameSetting.Instance.GameSceneHandler.GameBackground.SetTrigger("Play");
        GameSetting.Instance.GameSceneHandler.GameProps.SetTrigger("Play");
        GameSetting.Instance.GameSceneHandler.ChangeSenceEffect.gameObject.SetActive(true);
        GameSetting.Instance.SoundController.PlayEfx("Scene_Change");
    }

    public void ChangeToHomeBackground()
    {
        GameSetting.Instance.GameSceneHandler.HomeBackground.SetTrigger("Back");
        GameSetting.Instance.GameSceneHandler.GameBackground.SetTrigger("Back");
        GameSetting.Instance.GameSceneHandler.GameProps.SetTrigger("Back");
        GameSetting.Instance.GameSceneHandler.ChangeSenceEffect.gameObject.SetActive(false);
    }

    public void OnBackToResultPage()
    {
        if (winTriggered == true)
        {
            winTriggered = false;
            GameSetting.Instance.GameSceneHandler.NormalBall.gameObject.SetActive(true);
            GameSetting.Instance.GameSceneHandler.SuccessedBall.gameObject.SetActive(false);
            HideSkeleton();
        }
        else
        {
            characterAnimator.SetTrigger("Back");
        }

        ChangeToHomeBackground();
    }

    public void UpdateBallSize(int squatCount)
    {
        if (squatCount != updatedSquatCount)
        {
            // The float cast avoids integer division. The ball shrinks from 4 at 0 squats to 1 at
            // 15, and 5 gives 4 - 5/15×3 = 3. Counts above 15 would drop below 1 and are clamped.
            float size = 4 - (float)squatCount / 15 * 3;
            size = Mathf.Clamp(size, 1f, 4f);
            GameSetting.Instance.GameSceneHandler.NormalBall.transform.DOScale(size, .5f);
            updatedSquatCount = squatCount;
        }
    }

    public void UpdateBallSize(bool failed = true)
    {
        GameSetting.Instance.GameSceneHandler.NormalBall.transform.DOScale(0f, 2.5f);
    }

    public void ShowSmoke()
    {
        GameSetting.Instance.GameSceneHandler.SmokeEffect.gameObject.SetActive(true);
        StartCoroutine(HideSmoke());
    }

    private void HomeViewAnimationUpdate()
    {
        // On the first home frame the next pose is scheduled homePoseCooltimeMax seconds ahead.
        if (nextHomePose <= 0f)
        {
            nextHomePose = Time.time + homePoseCooltimeMax;
        }

        if (Time.time > nextHomePose)
        {
            nextHomePose = Time.time + Random.Range(homePoseCooltimeMin, homePoseCooltimeMax);
            int i;
            // All home triggers are cleared so only the newly chosen pose can fire.
            for (i = 0; i < homePoses.Length; i++)
            {
                characterAnimator.ResetTrigger(homePoses[i]);
            }

            int pose = Random.Range(0, homePoses.Length);
            characterAnimator.SetTrigger(homePoses[pose]);
        }

        //default
        if (characterAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            characterAnimator.SetTrigger("Home0");
        }
    }

    private void GameViewAnimationUpdate()
    {
        //update animation postion
        if (characterAnimator.GetCurrentAnimatorClipInfo(0).Length == 1)
        {
            // Only runs while exactly one clip is playing. Going down, the detected position is
            // flipped to 1 minus its value; going up it is used as is. In both cases it is
            // compared with the clip's 0..1 progress.
            if (characterAnimator.GetCurrentAnimatorStateInfo(0).IsName("SquatDown"))
            {
                animatorPosition = Mathf.Clamp01(characterAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                userPosition = 1 - Mathf.Clamp01(GameSetting.Instance.SquatDetection.DisplayedPosition);
            }
        }

        if (characterAnimator.GetCurrentAnimatorClipInfo(0).Length == 1)
        {
            if (characterAnimator.GetCurrentAnimatorStateInfo(0).IsName("SquatUp"))
            {
                animatorPosition = Mathf.Clamp01(characterAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                userPosition = Mathf.Clamp01(GameSetting.Instance.SquatDetection.DisplayedPosition);
            }
        }


        // Speed is adjusted only in the going and back stages. Otherwise the multiplier keeps its
        // last value.
        switch (GameSetting.Instance.SquatDetection.Stage)
        {
            case SquatDetection.DetectStage.going:
            case SquatDetection.DetectStage.back:
                UpdateSpeed();
                break;
            default:
                break;

        }
    }

    private void UpdateSpeed()
    {
        // If the player is ahead, the multiplier moves toward speed; if not, including a tie, it
        // moves toward 0. Starting from 1 with speed 1.5 and smoothness 0.7: 1 + 0.7×0.5 = 1.35.
        if (userPosition > animatorPosition)
        {
            float val = characterAnimator.GetFloat("SquatMultiplier");
            val = Mathf.Lerp(val, speed, smoothness);
            characterAnimator.SetFloat("SquatMultiplier", val);
        }
        else
        {
            float val = characterAnimator.GetFloat("SquatMultiplier");
            val = Mathf.Lerp(val, 0, smoothness);
            characterAnimator.SetFloat("SquatMultiplier", val);
        }
    }

    private IEnumerator HideSmoke()
    {
        // The smoke stays on for 3 seconds.
        yield return new WaitForSeconds(3);
        GameSetting.Instance.GameSceneHandler.SmokeEffect.gameObject.SetActive(false);
    }

    private IEnumerator PlayWinGameAnimations()
    {
        winTriggered = true;

        characterAnimator.SetTrigger("FinishSuccess");

        GameSetting.Instance.GameSceneHandler.NormalBall.gameObject.SetActive(false);
        GameSetting.Instance.GameSceneHandler.SuccessedBall.gameObject.SetActive(true);

        GameSetting.Instance.SoundController.PlayEfx("Balloon_Pop");

        GameSetting.Instance.AnimationController.ShowSmoke();

        // Coins follow the balloon pop after 0.05 s. AfterGameAnimationDone is set 5.5 s later,
        // about 5.55 s after OnEndGame.
        yield return new WaitForSeconds(0.05f);

        GameSetting.Instance.SoundController.PlayEfx("Result_Success_Coins");

        ShowCoins();

        yield return new WaitForSeconds(5.5f);
        GameSetting.Instance.AfterGameAnimationDone = true;

    }

    private IEnumerator PlayFailGameAnimations()
    {
        FaceChange(0);

        characterAnimator.SetTrigger("FinishFail");

        GameSetting.Instance.SoundController.PlayEfx("Balloon_Deflate");

        // Deflates the ball to scale 0 over 2.5 s, while the done flag is already set after 2 s.
        UpdateBallSize(failed: true);
        yield return new WaitForSeconds(2);

        GameSetting.Instance.AfterGameAnimationDone = true;
    }
}
