/// <summary>
/// The screens of the game; exactly one UIScreen under "Main Screens" carries each stage.
/// </summary>
public enum AppStage
{
    titlesScreen,
    homeView,
    demoView,
    camSetup,
    detectionView,
    gameView,
    resultView,
    settingView,
    bonusCard,
    walletView,
    replayDemo,
    replayCamSetup
}
