/*
 * Declares a screen that adds nothing to the behaviour of UIScreen.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class IntroScreen : UIScreen
{
}
