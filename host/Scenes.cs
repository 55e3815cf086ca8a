// The host's scenes, built in code as the scene files would hold them: InitScene, Game and
// LoadingScene. Objects and components are the ones src/ names, with the references between them
// and the inspector values the code needs; art is blank placeholders.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneBuilder;

namespace Host
{
    public static class Scenes
    {
        /// <summary>The game server's address, for the server settings and the time server.</summary>
        public static string ServerUrl = "http://127.0.0.1:1";

        static readonly string[] effectSounds =
        {
            "Button", "1", "2", "3", "Squat_To_Start", "Balloon_Deflate", "Balloon_Inflate", "Balloon_Pop", "Detection",
            "Great_Job", "Hi_Kat", "Welcome_Back", "Result_Fail", "Result_Success", "Result_Success_Coins",
            "Scene_Change", "Squat_Demo", "Stamp", "Effect_Good", "Effect_Great", "Effect_Perfect"
        };
        static readonly string[] musicSounds = { "MainBGM", "SquatBGM" };

        public static void Register()
        {
            Engine.RegisterScene("InitScene", BuildInitScene);
            Engine.RegisterScene("Game", BuildGame);
            Engine.RegisterScene("LoadingScene", BuildLoadingScene);
        }

        static void BuildInitScene()
        {
            Obj("InitScene").AddComponent<InitScene>();
            Obj("InitController").AddComponent<InitController>();
        }

        static void BuildLoadingScene()
        {
            GameObject canvas = Obj("LoadingCanvas");
            var handler = canvas.AddComponent<SceneTransitHandler>();
            Set(handler, "loadingProgress", MakeImage(canvas.transform, "loadingProgress"));
        }

        static void BuildGame()
        {
            var built = new List<GameObject>();
            GameObject Root(string name, bool active = true)
            {
                GameObject go = Obj(name, null, active);
                built.Add(go);
                return go;
            }

            // GameSetting first: its Awake sets the prefs key that every later Awake reads with.
            var gameSetting = Root("GameSetting").AddComponent<GameSetting>();
            gameSetting.gameLenght = 30;
            for (int day = 0; day < 25; day++) gameSetting.DailyRewardList.Add(day == 24 ? 10 : day % 5 == 4 ? 5 : 1);

            var localisation = Root("LocalisationManager").AddComponent<LocalisationManager>();
            Set(localisation, "textData", Resources.Load<TextAsset>("localisation"));
            Set(localisation, "languages", new List<LocalisationManager.LanguageSettings>
            {
                new LocalisationManager.LanguageSettings { code = "en", key = "English", localization = "English", supported = true },
                new LocalisationManager.LanguageSettings { code = "zh-hant", key = "ChineseTraditional", localization = "繁體中文", supported = true },
                new LocalisationManager.LanguageSettings { code = "zh-hans", key = "ChineseSimplified", localization = "简体中文", supported = true },
            });
            Root("AnalyticsController").AddComponent<AnalyticsController>();
            var time = Root("TimeController").AddComponent<TimeController>();
            Set(time, "serverTimeURLs", new[] { ServerUrl + "/time" });
            var server = Root("CynoraServerController").AddComponent<CynoraServerController>();
            var settings = ScriptableObject.CreateInstance<CynoraServerSettings>();
            settings.name = "CynoraServerSettings";
            settings.postCashOutURL = ServerUrl + "/cashout";
            settings.postTransactionURL = ServerUrl + "/transaction";
            settings.postUserProfileURL = ServerUrl + "/profile";
            Set(server, "serverSettings", settings);
            Root("CloudStorageManager").AddComponent<CloudStorageManager>();
            Root("S3MetadataController").AddComponent<S3MetadataController>();
            Root("NativeHelper").AddComponent<NativeHelper>();
            Root("LocalNotification").AddComponent<LocalNotification>();

            gameSetting.SoundController = BuildSound(Root("SoundController"));
            gameSetting.CurrentCharacter = BuildCharacter(Root("Character"));
            gameSetting.GameSceneHandler = BuildGameScene(Root("GameScene"));
            gameSetting.AnimationController = Root("AnimationController").AddComponent<AnimationController>();
            gameSetting.DetectionHandler = BuildDetection(Root("DetectionHandler"), Root("DetectionCanvas", false));
            gameSetting.MainUIController = BuildMainCanvas(Root("MainCanvas"));

            FillPlaceholders(built);
        }

        static SoundController BuildSound(GameObject go)
        {
            var sound = go.AddComponent<SoundController>();
            foreach (string source in new[] { "efxSource", "efxSource2", "efxSource3", "musicSource" })
                Set(sound, source, Child<AudioSource>(go.transform, source));
            Set(sound, "efxClipDatas", effectSounds.Select(n => new AudioClipData { Name = n, Clip = Asset<AudioClip>(n) }).ToList());
            Set(sound, "bgmClipDatas", musicSounds.Select(n => new AudioClipData { Name = n, Clip = Asset<AudioClip>(n), Volume = 0.5f }).ToList());
            return sound;
        }

        static CharacterHandler BuildCharacter(GameObject go)
        {
            var character = go.AddComponent<CharacterHandler>();
            Set(character, "characterAnimator", Child<Animator>(go.transform, "Kat"));
            Set(character, "skinnedMeshRenderer", Child<SkinnedMeshRenderer>(go.transform, "KatBody"));
            Set(character, "characterFaceTexture", Enumerable.Range(0, 4).Select(i => (Texture)Asset<Texture2D>("face" + i)).ToList());
            Set(character, "coinsAnimation", Obj("coinsAnimation", go.transform, false).transform);
            return character;
        }

        static GameSceneHandler BuildGameScene(GameObject go)
        {
            var scene = go.AddComponent<GameSceneHandler>();
            foreach (string animator in new[] { "homeBackground", "homeProps", "gameBackground", "gameProps" })
                Set(scene, animator, Child<Animator>(go.transform, animator));
            Set(scene, "successedBall", Obj("successedBall", go.transform, false).transform);
            Set(scene, "changeSenceEffect", Obj("changeSenceEffect", go.transform, false).transform);
            Set(scene, "smokeEffect", Obj("smokeEffect", go.transform, false).transform);
            Transform gamePosition = Obj("gamePosition", go.transform).transform;
            gamePosition.position = new Vector3(0, 0, -2);
            Set(scene, "gamePosition", gamePosition);
            return scene;
        }

        static DetectionHandler BuildDetection(GameObject go, GameObject canvas)
        {
            var detection = go.AddComponent<DetectionHandler>();
            GameObject deviceCamera = Obj("DeviceCamera", go.transform, false);
            var recorder = deviceCamera.AddComponent<VideoRecorder>();
            var cameraController = deviceCamera.AddComponent<CameraController>();
            Set(cameraController, "videoRecorder", recorder);
            var squat = Obj("SquatDetection", go.transform).AddComponent<SquatDetection>();
            Set(squat, "partsToCheck", new[] { CheckParts.nose, CheckParts.leftShoulder, CheckParts.rightShoulder, CheckParts.leftHip, CheckParts.rightHip, CheckParts.leftKnee, CheckParts.rightKnee, CheckParts.leftAnkle, CheckParts.rightAnkle });
            Set(squat, "startPart", new[] { CheckParts.leftShoulder, CheckParts.rightShoulder });
            Set(squat, "targetPart", new[] { CheckParts.leftKnee, CheckParts.rightKnee });
            squat.BoneColor = Color.white;
            squat.JointsColour = Color.red;
            var subScreen = canvas.AddComponent<SubScreen>();
            Set(subScreen, "DeviceCam", deviceCamera.GetComponent<Camera>());
            Set(subScreen, "image", Child<RawImage>(canvas.transform, "cameraImage"));

            detection.DeviceCamera = deviceCamera.transform;
            detection.DetectionCanvas = canvas.transform;
            detection.SquatDetection = squat;
            detection.CameraController = cameraController;
            detection.GLRenderer = Obj("GLRenderer", go.transform).AddComponent<GLRenderer>();
            return detection;
        }

        static MainUIController BuildMainCanvas(GameObject canvas)
        {
            Transform screens = Obj("Main Screens", canvas.transform).transform;
            BuildTitle(AddScreen<HiIAmKatScreen>(screens, AppStage.titlesScreen));
            BuildHome(AddScreen<HomeViewScreen>(screens, AppStage.homeView));
            BuildDemo(AddScreen<DemoScreen>(screens, AppStage.demoView));
            BuildCamSetup(AddScreen<CamSetupScreen>(screens, AppStage.camSetup));
            BuildDetectionView(AddScreen<DetectionViewScreen>(screens, AppStage.detectionView));
            BuildGameView(AddScreen<GameViewScreen>(screens, AppStage.gameView));
            BuildResult(AddScreen<ResultViewScreen>(screens, AppStage.resultView));
            BuildSettings(AddScreen<SettingViewScreen>(screens, AppStage.settingView));
            BuildBonusCard(AddScreen<BonusCard>(screens, AppStage.bonusCard));
            BuildWallet(AddScreen<WalletViewScreen>(screens, AppStage.walletView));
            AddScreen<ReplayDemoScreen>(screens, AppStage.replayDemo);
            BuildReplayCamSetup(AddScreen<ReplayCamSetupScreen>(screens, AppStage.replayCamSetup));

            var ui = canvas.AddComponent<MainUIController>();
            ui.CharacterToGamePosition = new List<AppStage> { AppStage.gameView, AppStage.resultView };
            Transform menu = BuildMenu(canvas.transform);
            ui.MenuButton = menu;
            ui.UIItems.Add(new UIItemData { Name = "Menu", transform = menu, appearAt = new List<AppStage> { AppStage.homeView, AppStage.settingView, AppStage.bonusCard, AppStage.walletView } });
            ui.HintsView = Obj("HintsView", canvas.transform, false).transform;
            Loc(ui.HintsView, "hint", "txt_hint_squat");
            var reminder = Obj("ReminderText", canvas.transform).AddComponent<UIReminderTextEffect>();
            Set(reminder, "reminderText", Loc(reminder.transform, "reminderText", "", false));
            ui.ReminderText = reminder;
            Transform effects = Obj("SquatQualityEffects", canvas.transform).transform;
            Set(ui, "squatQualityEffectList", new[] { "good", "great", "perfect" }.Select(grade => TextEffect(effects, grade, "txt_" + grade)).ToList());
            ui.PauseScreen = BuildPause(canvas.transform);
            ui.PopUpPanel = BuildPopUp(canvas.transform);
            var transition = Obj("menuTransition", canvas.transform).AddComponent<UIMenuTransition>();
            GameObject overlay = Obj("overlay", transition.transform, false);
            Set(transition, "overlay", overlay.transform);
            Set(transition, "overlayAnimator", overlay.AddComponent<Animator>());
            ui.menuTransition = transition;
            BuildDebug(canvas.transform);
            return ui;
        }

        static T AddScreen<T>(Transform screens, AppStage stage) where T : UIScreen
        {
            T screen = Obj(stage.ToString(), screens, false).AddComponent<T>();
            Set(screen, "appStage", stage);
            return screen;
        }

        static UITextEffect TextEffect(Transform parent, string name, string key)
        {
            var effect = Obj(name, parent).AddComponent<UITextEffect>();
            Set(effect, "effect", Loc(effect.transform, name + "Text", key, false).transform);
            return effect;
        }

        static void BuildTitle(HiIAmKatScreen screen)
        {
            Set(screen, "greetingText", Loc(screen.transform, "greetingText", ""));
            Set(screen, "welcomeEffect", TextEffect(screen.transform, "welcomeEffect", "txt_welcome"));
            Set(screen, "firstGreetingID", "txt_greeting_first");
            Set(screen, "randomGreetingID", new List<string> { "txt_greeting_1", "txt_greeting_2", "txt_greeting_3" });
        }

        static void BuildHome(HomeViewScreen screen)
        {
            Transform t = screen.transform;
            Set(screen, "homeViewBalance", Label(t, "homeViewBalance"));
            Button balance = MakeButton(t, "balanceButton");
            balance.onClick.AddPersistentListener(() => screen.OnSwitchStagePressed(AppStage.walletView));
            Set(screen, "balacneButton", balance);
            Set(screen, "homeViewCoinGain", Label(t, "homeViewCoinGain"));
            Set(screen, "homeViewSquatCount", Loc(t, "homeViewSquatCount", "txt_home_squat_count"));
            Set(screen, "homeViewEnergyCount", Label(t, "homeViewEnergyCount"));
            Set(screen, "homeViewEnergyTime", Label(t, "homeViewEnergyTime"));
            Set(screen, "homeViewEnergyTimeFull", Loc(t, "homeViewEnergyTimeFull", "txt_energy_full"));
            Set(screen, "homeViewEnergyReduce", Loc(t, "homeViewEnergyReduce", "txt_energy_used").gameObject);
            Transform stamps = Obj("dayStamps", t).transform;
            Set(screen, "coinsIcons", Enumerable.Range(1, 6).Select(day =>
            {
                var icon = Obj("day" + day, stamps).AddComponent<HomeViewCoinsIcon>();
                Set(icon, "icon", icon.gameObject.AddComponent<Image>());
                return icon;
            }).ToList());
            Button start = MakeButton(t, "homeViewStart", "txt_start");
            Child<Animator>(start.transform, "startGlow");
            Set(screen, "homeViewStart", start);
            Set(screen, "homeViewStartButtonImage", start.GetComponent<Image>());
            Set(screen, "homeViewStartButtonEffect", MakeImage(t, "homeViewStartButtonEffect").gameObject);
            Set(screen, "dimImage", MakeImage(t, "dimImage", false));
            Set(screen, "buttonBlocker", MakeImage(t, "buttonBlocker", false).transform);
            Set(screen, "fingerPoint", MakeImage(t, "fingerPoint", false).transform);

            Transform noEnergy = Obj("noEnergyButStartPopUp", t, false).transform;
            Loc(noEnergy, "noEnergyText", "txt_popup_no_energy");
            Set(screen, "startWithNoEnergy", MakeButton(noEnergy, "startWithNoEnergy", "txt_start_without_energy"));
            Button noEnergyClose = MakeButton(noEnergy, "noEnergyClose", "txt_close");
            noEnergyClose.onClick.AddPersistentListener(() => noEnergy.gameObject.SetActive(false));
            Set(screen, "noEnergyButStartPopUp", noEnergy);

            GameObject prompt = Obj("cynoraPrompt", t, false);
            var conversion = prompt.AddComponent<IntroConversionScreen>();
            Loc(prompt.transform, "conversionText", "txt_conversion");
            Set(conversion, "oldBalance", Label(prompt.transform, "oldBalance"));
            Set(conversion, "newBalance", Label(prompt.transform, "newBalance"));
            MakeButton(prompt.transform, "cynoraPromptOk", "txt_ok").onClick.AddPersistentListener(() => prompt.SetActive(false));
            Set(screen, "cynoraPrompt", prompt);
        }

        static void BuildDemo(DemoScreen screen)
        {
            Transform t = screen.transform;
            Loc(t, "demoText", "txt_demo");
            Set(screen, "demoStartButton", MakeButton(t, "demoStartButton", "txt_start"));
            Set(screen, "demoRestartButton", MakeButton(t, "demoRestartButton", "txt_restart"));
            Set(screen, "demoSkipButton", MakeButton(t, "demoSkipButton", "txt_skip"));
        }

        static void BuildCamSetup(CamSetupScreen screen)
        {
            Transform t = BuildSetupSteps(screen, "txt_start");
            Transform access = Obj("CameraAccess", t, false).transform;
            Loc(access, "accessText", "txt_camsetup_access");
            Set(screen, "EnableCameraButton", MakeButton(access, "EnableCameraButton", "txt_enable_camera"));
            Transform denied = Obj("DenyAnimate", t, false).transform;
            Loc(denied, "deniedText", "txt_camsetup_denied");
            Set(screen, "WrongButton", MakeButton(denied, "WrongButton", "txt_camsetup_wrong"));
            Set(screen, "CameraAccess", access);
            Set(screen, "DenyAnimate", denied);
        }

        static void BuildReplayCamSetup(ReplayCamSetupScreen screen) => BuildSetupSteps(screen, "txt_done");

        /// <summary>The back button and the two setup steps both camera setup screens hold.</summary>
        static Transform BuildSetupSteps(UIScreen screen, string startKey)
        {
            Transform t = screen.transform;
            Set(screen, "BackButton", MakeButton(t, "BackButton", "txt_back"));
            Transform step1 = Obj("Step1", t, false).transform;
            Loc(step1, "step1Text", "txt_camsetup_step1");
            Set(screen, "NextButton", MakeButton(step1, "NextButton", "txt_next"));
            Transform step2 = Obj("Step2", t, false).transform;
            Loc(step2, "step2Text", "txt_camsetup_step2");
            Set(screen, "StartButton", MakeButton(step2, "StartButton", startKey));
            Set(screen, "Step1", step1);
            Set(screen, "Step2", step2);
            return t;
        }

        static void BuildDetectionView(DetectionViewScreen screen)
        {
            Transform t = screen.transform;
            Text hint = Label(t, "detectionText");
            Set(hint.gameObject.AddComponent<LocalisedText>(), "localisation_string", "txt_detection");
            Set(screen, "detectionText", hint);
            Set(screen, "detectionImageSilhouetteFill", MakeImage(t, "detectionImageSilhouetteFill"));
            Set(screen, "backButton", MakeButton(t, "backButton", "txt_back"));
            Set(screen, "helpButton", MakeButton(t, "helpButton", "txt_help"));
        }

        static void BuildGameView(GameViewScreen screen)
        {
            Transform t = screen.transform;
            Transform top = Obj("topPanel", t, false).transform;
            var timer = Obj("timer", top).AddComponent<Timer>();
            Set(timer, "timerText", Label(timer.transform, "timerText"));
            Set(screen, "timer", timer);
            Set(screen, "gameViewTimerFill", MakeImage(top, "gameViewTimerFill"));
            Transform bottom = Obj("bottomPanel", t).transform;
            Set(screen, "gameViewSquatCount", Label(bottom, "gameViewSquatCount"));
            Set(screen, "gameViewPauseButton", MakeButton(bottom, "gameViewPauseButton", "txt_pause"));
            var countdown = Obj("gameCountdownTransition", t).AddComponent<UITransition>();
            Set(countdown, "countText", Label(countdown.transform, "countText"));
            Set(screen, "gameCountdownTransition", countdown);
            Set(screen, "topPanel", top);
            Set(screen, "bottomPanel", bottom);
        }

        static void BuildResult(ResultViewScreen screen)
        {
            Transform t = screen.transform;
            Set(screen, "resultViewMissionSuccess", Loc(t, "resultViewMissionSuccess", "txt_mission_success").transform);
            Set(screen, "resultViewMissionFail", Loc(t, "resultViewMissionFail", "txt_mission_fail").transform);
            var report = Obj("report", t, false).AddComponent<ResultViewReport>();
            Transform r = report.transform;
            report.resultViewResultReport = Label(r, "resultViewResultReport");
            report.resultViewResultTime = Loc(r, "resultViewResultTime", "txt_result_time");
            report.resultViewResultPerfect = Label(r, "resultViewResultPerfect");
            report.resultViewResultGreat = Label(r, "resultViewResultGreat");
            report.resultViewResultGood = Label(r, "resultViewResultGood");
            Transform reward = Obj("reward", r).transform;
            report.hideIfNoReward = new List<Transform> { reward };
            report.resultViewResultRewardText = Loc(reward, "resultViewResultRewardText", "txt_reward").GetComponent<Text>();
            report.resultViewResultReward = Label(reward, "resultViewResultReward");
            foreach (string icon in new[] { "resultViewRedCoinIcon", "resultViewGrayCoinIcon", "resultViewWinKatIcon", "resultViewFailKatIcon" })
                Set(report, icon, MakeImage(r, icon).transform);
            report.resultViewWinStamp = Loc(r, "resultViewWinStamp", "txt_stamp_win").transform;
            report.resultViewFailStamp = Loc(r, "resultViewFailStamp", "txt_stamp_fail").transform;
            Transform buttons = Obj("resultViewButtons", r).transform;
            report.resultViewButtons = buttons;
            Button ok = MakeButton(buttons, "resultViewOkButton");
            ok.onClick.AddPersistentListener(() => GameSetting.Instance.MainUIController.BackHome());
            Set(screen, "resultViewButtonText", Loc(ok.transform, "Label", "txt_ok"));
            Transform share = Obj("resultViewShare", buttons).transform;
            Set(screen, "resultViewShareButton", MakeButton(share, "resultViewShareButton", "txt_share"));
            Transform shared = Obj("resultViewShared", buttons, false).transform;
            Set(screen, "resultViewSharedButton", MakeButton(shared, "resultViewSharedButton", "txt_shared"));
            Set(screen, "resultViewShare", share);
            Set(screen, "resultViewShared", shared);
            Set(screen, "report", r);
        }

        static void BuildSettings(SettingViewScreen screen)
        {
            Transform t = screen.transform;
            Set(screen, "settingBGMSlider", Child<Slider>(t, "settingBGMSlider"));
            Set(screen, "settingSFXSlider", Child<Slider>(t, "settingSFXSlider"));
            Set(screen, "settingAllowShareData", Child<Toggle>(t, "settingAllowShareData"));
            foreach (var (field, key) in new[] { ("settingPolicyLink", "txt_policy"), ("settingTosLink", "txt_terms"), ("settingSupportLink", "txt_support"), ("settingSquatDemo", "txt_squat_demo"), ("settingHowToSetup", "txt_how_to_setup") })
                Set(screen, field, MakeButton(t, field, key));
        }

        static void BuildBonusCard(BonusCard screen)
        {
            Transform t = screen.transform;
            Set(screen, "DaysText", Loc(t, "DaysText", "txt_bonus_days"));
            Set(screen, "bonusCardBalance", Label(t, "bonusCardBalance"));
            Transform container = Obj("CoinsContainer", t).transform;
            for (int day = 1; day <= 25; day++)
            {
                var coin = Obj("slot" + day, container).AddComponent<BonusCardCoins>();
                Set(coin, "coinImage", coin.gameObject.AddComponent<Image>());
                Set(coin, "coinTitle", Label(coin.transform, "coinTitle"));
                Set(coin, "coinText", Label(coin.transform, "coinText"));
                Set(coin, "ringFill", MakeImage(coin.transform, "ringFill"));
            }
            Set(screen, "CoinsContainer", container);
        }

        static void BuildWallet(WalletViewScreen screen)
        {
            Transform t = screen.transform;
            Set(screen, "walletBalance", Label(t, "walletBalance"));
            foreach (string input in new[] { "emailInput", "walletAddressInput", "amountInput" })
                Set(screen, input, Child<InputField>(t, input));
            Button cashOut = MakeButton(t, "cashOutButton", "txt_cash_out");
            Set(screen, "cashOutButton", cashOut);

            // The popup opens with the result and the loading blocker hidden; confirm shows the
            // result with the blocker over it, which the server's reply hides.
            GameObject popupObject = Obj("cashoutConfirmationPopup", t, false);
            var popup = popupObject.AddComponent<CashoutConfirmationPopup>();
            Set(popup, "TextMessage", Loc(popupObject.transform, "TextMessage", "txt_popup_cashout_confirm"));
            Button confirm = MakeButton(popupObject.transform, "confirmButton", "txt_confirm");
            Set(popup, "confirmButton", confirm);
            Transform result = Obj("successPopupScreen", popupObject.transform, false).transform;
            Set(popup, "serverResultTitleText", Loc(result, "serverResultTitleText", ""));
            Set(popup, "serverResultText", Loc(result, "serverResultText", ""));
            Set(popup, "successPopupScreen", result);
            Transform loading = MakeImage(popupObject.transform, "loadingPopupScreen", false).transform;
            Set(popup, "loadingPopupScreen", loading);
            cashOut.onClick.AddPersistentListener(() => { result.gameObject.SetActive(false); loading.gameObject.SetActive(false); });
            confirm.onClick.AddPersistentListener(() => { result.gameObject.SetActive(true); loading.gameObject.SetActive(true); });
            MakeButton(popupObject.transform, "closeButton", "txt_close").onClick.AddPersistentListener(() =>
            {
                result.gameObject.SetActive(false);
                popupObject.SetActive(false);
                GameSetting.Instance.MainUIController.UIUpdate();
            });
            Set(screen, "cashoutConfirmationPopup", popup);
        }

        static Transform BuildMenu(Transform canvas)
        {
            GameObject go = Obj("MenuButton", canvas, false);
            var menu = go.AddComponent<MenuButton>();
            Button menuSwitch = MakeButton(go.transform, "menuSwitch");
            Set(menu, "menuSwitch", menuSwitch);
            Set(menu, "menuIconImage", menuSwitch.GetComponent<Image>());
            var stages = new List<MenuButtonStage>();
            var badges = new List<GameObject> { MakeImage(menuSwitch.transform, "walletBadge").gameObject };
            foreach (AppStage stage in new[] { AppStage.homeView, AppStage.bonusCard, AppStage.walletView, AppStage.settingView })
            {
                Button button = MakeButton(go.transform, "menu_" + stage, "txt_menu_" + stage);
                stages.Add(new MenuButtonStage { Stage = stage, Button = button, Icon = Asset<Sprite>("icon_" + stage) });
                if (stage == AppStage.walletView) badges.Add(MakeImage(button.transform, "walletBadge").gameObject);
            }
            Set(menu, "stages", stages);
            Set(menu, "walletNotifications", badges.ToArray());
            return go.transform;
        }

        static PauseScreen BuildPause(Transform canvas)
        {
            var pause = Obj("PauseScreen", canvas, false).AddComponent<PauseScreen>();
            Loc(pause.transform, "pauseText", "txt_paused");
            Set(pause, "pauseScreenResumeButton", MakeButton(pause.transform, "pauseScreenResumeButton", "txt_resume"));
            Set(pause, "pauseScreenQuitButton", MakeButton(pause.transform, "pauseScreenQuitButton", "txt_quit"));
            return pause;
        }

        static PopUpPanel BuildPopUp(Transform canvas)
        {
            var panel = Obj("PopUpPanel", canvas).AddComponent<PopUpPanel>();
            Transform popup = Obj("popup", panel.transform, false).transform;
            Set(panel, "popup", popup);
            Set(panel, "popupAnim", popup.gameObject.AddComponent<Animator>());
            Set(panel, "popupTitle", Loc(popup, "popupTitle", ""));
            Set(panel, "popupDetail", Loc(popup, "popupDetail", ""));
            Set(panel, "popupOkButton", MakeButton(popup, "popupOkButton", "txt_ok"));
            return panel;
        }

        static void BuildDebug(Transform canvas)
        {
            var debug = Obj("DebugController", canvas).AddComponent<DebugController>();
            Transform screen = Obj("debugScreen", debug.transform).transform;
            Set(debug, "debugScreen", screen);
            Transform buttons = Obj("Buttons", screen).transform;
            MakeButton(screen, "debugToggle").onClick.AddPersistentListener(() => buttons.gameObject.SetActive(!buttons.gameObject.activeSelf));
            foreach (string button in new[] { "gameViewSquat", "detectionViewDone", "clearSave", "addOldCoin", "addNewCoin", "crash", "language_en", "language_ct", "language_cs" })
                Set(debug, button, MakeButton(buttons, button));
        }
    }
}
