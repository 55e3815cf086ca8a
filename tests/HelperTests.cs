/*
 * Tests the game's helpers in-process, one at a time, through the engine's frame loop: Singleton
 * and PrefabSingleton lookup and creation, helpers that add animation events, AnimationReceiver,
 * DOTween waits used as coroutine yield instructions, LocalisedText, and SceneTransitHandler. Each
 * test advances time with Engine.Frame or Engine.RunSeconds and ends with Cleanup, so the next
 * test starts without leftover objects. Static state such as Time.timeScale and the
 * LocalisationManager singleton is reset where a test relies on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test type is its own closed generic, so each has its own singleton statics, and the
    /// found and made cases do not share an instance.
    /// </summary>
    public class FoundSingleton : Singleton<FoundSingleton> { }
    public class MadeSingleton : Singleton<MadeSingleton> { }
    public class FoundPrefabSingleton : PrefabSingleton<FoundPrefabSingleton> { }
    public class MadePrefabSingleton : PrefabSingleton<MadePrefabSingleton> { }

    /// <summary>Runs the coroutines under test.</summary>
    public class Runner : MonoBehaviour
    {
        /// <summary>
        /// The callback runs only once the engine resumes the coroutine after the instruction, so
        /// what it records shows the state at that moment.
        /// </summary>
        public IEnumerator Wait(object instruction, Action resumed)
        {
            yield return instruction;
            resumed();
        }
    }

    /// <summary>The game's helpers, driven in-process through the engine's loop.</summary>
    [Collection("Engine")]
    public class HelperTests
    {
        /// <summary>
        /// Time.timeScale is shared static state, and the timed steps below assume it is 1.
        /// </summary>
        public HelperTests() { Time.timeScale = 1f; }

        /// <summary>
        /// Assigns a field by name through Host.SceneBuilder, used to set serialized fields from
        /// outside the class.
        /// </summary>
        static void Set(object target, string field, object value) => Host.SceneBuilder.Set(target, field, value);

        /// <summary>
        /// Destroy is deferred to the end of the frame, so a frame is run to finish it.
        /// </summary>
        static void Cleanup(params GameObject[] objects)
        {
            foreach (GameObject go in objects) UnityEngine.Object.Destroy(go);
            Engine.Frame();
        }

        [Fact]
        public void SingletonsAreFoundOrCreatedDuplicatesDieAndInstancesOutliveSceneLoads()
        {
            // The child holds a Singleton, a separate object holds a PrefabSingleton, and
            // SceneThing is an ordinary object, used to show that loading a scene removes it.
            Engine.RegisterScene("HelperTests.Singletons", () =>
            {
                var holder = new GameObject("SingletonHolder");
                new GameObject("SingletonChild").transform.SetParent(holder.transform);
                holder.transform.Find("SingletonChild").gameObject.AddComponent<FoundSingleton>();
                new GameObject("PrefabHolder").AddComponent<FoundPrefabSingleton>();
                new GameObject("SceneThing");
            });
            Engine.RegisterScene("HelperTests.Empty", () => { });
            SceneManager.LoadScene("HelperTests.Singletons");

            // Found in the scene: the scene's component (the PrefabSingleton renames its object).
            GameObject holder = GameObject.Find("SingletonHolder"), sceneThing = GameObject.Find("SceneThing");
            FoundSingleton found = holder.GetComponentInChildren<FoundSingleton>();
            FoundPrefabSingleton foundPrefab = FindObjects<FoundPrefabSingleton>().Single();
            Assert.Same(found, FoundSingleton.Instance);
            Assert.Equal("SingletonChild", found.name);
            Assert.Same(foundPrefab, FoundPrefabSingleton.Instance);
            // A found PrefabSingleton gets its object renamed to "~" plus the type, while a found
            // Singleton keeps its object's name.
            Assert.Equal("~" + typeof(FoundPrefabSingleton), foundPrefab.name);

            // None in the scene: created once, named "~" + type.
            MadeSingleton made = MadeSingleton.Instance;
            MadePrefabSingleton madePrefab = MadePrefabSingleton.Instance;
            Assert.Equal("~" + typeof(MadeSingleton), made.name);
            Assert.Equal("~" + typeof(MadePrefabSingleton), madePrefab.name);
            Assert.Same(made, MadeSingleton.Instance);
            Assert.Same(madePrefab, MadePrefabSingleton.Instance);
            Assert.Single(FindObjects<MadeSingleton>());
            Assert.Single(FindObjects<MadePrefabSingleton>());

            // A later duplicate destroys itself in Awake; the instance stays.
            FoundSingleton dupFound = new GameObject("dup1").AddComponent<FoundSingleton>();
            MadeSingleton dupMade = new GameObject("dup2").AddComponent<MadeSingleton>();
            // The duplicates destroy themselves in Awake, and the frame completes that destroy
            // before the Unity null checks below.
            Engine.Frame();
            Assert.True(dupFound.gameObject == null && dupMade.gameObject == null);
            Assert.Same(found, FoundSingleton.Instance);
            Assert.Same(made, MadeSingleton.Instance);

            // A scene load keeps the instances' roots (with the child holding one), not a scene object.
            SceneManager.LoadScene("HelperTests.Empty");
            // Unity's overloaded == reports a destroyed object as null, which is how the scene
            // load's removals are checked.
            Assert.True(sceneThing == null);
            Assert.True(holder != null && found != null && foundPrefab != null && made != null && madePrefab != null);
            Assert.Same(found, FoundSingleton.Instance);
            Assert.Same(madePrefab, MadePrefabSingleton.Instance);

            Cleanup(holder, foundPrefab.gameObject, made.gameObject, madePrefab.gameObject);
        }

        /// <summary>
        /// FindObjectsOfType returns Object[], which is cast to the requested type.
        /// </summary>
        static T[] FindObjects<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

        [Fact]
        public void AnimationHelperPutsEventsAtTimeBeginningAndEnd()
        {
            // The end event's time comes from the clip length, here 2.5, and the beginning event's
            // time is 0.
            var clip = new AnimationClip { length = 2.5f };
            clip.AddEvent("OnStep", 7, 1.25f);
            clip.AddEventAtTheBeginning("OnAnimationStart", 1);
            clip.AddEventAtTheEnd("OnAnimationEnd", 3);
            Assert.Equal(new[] { ("OnStep", 7, 1.25f), ("OnAnimationStart", 1, 0f), ("OnAnimationEnd", 3, 2.5f) },
                clip.events.Select(e => (e.functionName, e.intParameter, e.time)).ToArray());
        }

        [Fact]
        public void AnimationReceiverForwardsAnimationEventsToItsUnityEvents()
        {
            var go = new GameObject("receiver");
            var receiver = go.AddComponent<AnimationReceiver>();
            receiver.OnAnimationStartEvent = new AnimationCallback();
            receiver.OnAnimationEndEvent = new AnimationCallback();
            var calls = new List<string>();
            receiver.OnAnimationStartEvent.AddListener(i => calls.Add("start " + i));
            receiver.OnAnimationEndEvent.AddListener(i => calls.Add("end " + i));
            // SendMessage calls the methods the same way an animation event would.
            go.SendMessage("OnAnimationStart", 1);
            go.SendMessage("OnAnimationEnd", 3);
            Assert.Equal(new[] { "start 1", "end 3" }, calls);
            Cleanup(go);
        }

        [Fact]
        public void TweenInstructionsResumeCoroutinesWhenTheirTweenGetsThere()
        {
            var go = new GameObject("tweens");
            var runner = go.AddComponent<Runner>();
            var resumed = new Dictionary<string, string>();
            // Each started wait stores seen() under its name when it resumes, so a missing key
            // means that wait has not resumed yet.
            void Start(string name, object instruction, Func<string> seen) =>
                runner.StartCoroutine(runner.Wait(instruction, () => resumed[name] = seen()));

            Transform mover = new GameObject("mover").transform, scaler = new GameObject("scaler").transform,
                killed = new GameObject("killed").transform;
            var target = new Vector3(3, -2, 1);
            Tween move = mover.DOMove(target, 0.5f);
            Tween scale = scaler.DOScale(2f, 1f);
            // This one-second tween is killed before it ends, to check that waits on it do not
            // hang.
            Tween kill = killed.DOMove(target, 1f);
            Start("completion", new DOTweenCYInstruction.WaitForCompletion(move), () => mover.position.Equals(target) ? "on target" : "off " + mover.position);
            Start("start", new DOTweenCYInstruction.WaitForStart(scale), () => scale.active && scaler.localScale.x > 1f ? "played, running" : "wrong");
            Start("loops", new DOTweenCYInstruction.WaitForElapsedLoops(move, 1), () => mover.position.Equals(target) ? "on target" : "early");
            Start("position", new DOTweenCYInstruction.WaitForPosition(scale, 0.25f), () => scale.position >= 0.25f && scale.active ? "at " + scale.position.ToString("0.00") : "wrong");
            Start("kill", new DOTweenCYInstruction.WaitForKill(kill), () => "killed");
            Start("killed completion", new DOTweenCYInstruction.WaitForCompletion(kill), () => "killed");
            Assert.Empty(resumed);

            Engine.Frame(); // tweens step at the end of the frame: nothing has played before it
            Assert.Empty(resumed);
            Engine.Frame();
            // After two frames only WaitForStart has resumed, and the scale has already moved past
            // 1.
            Assert.Equal(new[] { "start" }, resumed.Keys);
            Assert.Equal("played, running", resumed["start"]);

            // The position wait resumes in the first frame past 0.25; the 0.27 asserted below
            // depends on the engine's frame step.
            Engine.RunSeconds(0.3f);
            Assert.Equal("at 0.27", resumed["position"]);
            Assert.False(resumed.ContainsKey("completion") || resumed.ContainsKey("loops") || resumed.ContainsKey("kill"));

            // At about 0.6 seconds the half-second move has completed, which also counts as its
            // first elapsed loop.
            Engine.RunSeconds(0.3f);
            Assert.Equal("on target", resumed["completion"]);
            Assert.Equal("on target", resumed["loops"]);
            Assert.False(resumed.ContainsKey("kill") || resumed.ContainsKey("killed completion"));

            kill.Kill(); // a killed tween ends both waits instead of hanging them
            Engine.Frame();
            Assert.Equal("killed", resumed["kill"]);
            Assert.Equal("killed", resumed["killed completion"]);
            Cleanup(go, mover.gameObject, scaler.gameObject, killed.gameObject);
        }

        [Fact]
        public void LocalisedTextShowsFormatsAndReformatsTheKeysString()
        {
            // A new data folder and English as the system language give the manager a known
            // starting point.
            Application.persistentDataPath = Directory.CreateTempSubdirectory("helper-").FullName;
            Application.systemLanguage = SystemLanguage.English;
            // A manager left by another test would be kept as the instance: start the singleton afresh.
            foreach (LocalisationManager old in FindObjects<LocalisationManager>()) UnityEngine.Object.Destroy(old.gameObject);
            Engine.Frame();
            // Singleton's private statics are cleared by reflection: the instance field to null
            // and the two flags to false.
            foreach (string field in new[] { "_instance", "created", "applicationIsQuitting" })
            {
                FieldInfo f = typeof(Singleton<LocalisationManager>).GetField(field, BindingFlags.Static | BindingFlags.NonPublic);
                f.SetValue(null, f.FieldType == typeof(bool) ? false : null);
            }

            var managerObject = new GameObject("LocalisationManager");
            // The object stays inactive until textData and languages are set, because Unity runs
            // Awake only when it is activated.
            managerObject.SetActive(false);
            var manager = managerObject.AddComponent<LocalisationManager>();
            // The second entry is quoted because it contains a comma, so the reader must keep
            // "Score {0}, best {1}" as one value.
            Set(manager, "textData", new TextAsset("ID,English\ntxt_hello,Hello!\ntxt_score,\"Score {0}, best {1}\"\n"));
            Set(manager, "languages", new List<LocalisationManager.LanguageSettings>
            {
                new LocalisationManager.LanguageSettings { code = "en", key = "English", localization = "English", supported = true },
                new LocalisationManager.LanguageSettings { code = "zh-hant", key = "ChineseTraditional", localization = "繁體中文", supported = true },
            });
            managerObject.SetActive(true);

            var label = new GameObject("label").AddComponent<LocalisedText>();
            Text text = label.GetComponent<Text>();
            label.Text = "txt_hello";
            Assert.Equal("Hello!", text.text);
            label.Text = "txt_score";
            Assert.True(label.Format(3, 10));
            Assert.Equal("Score 3, best 10", text.text);
            Assert.True(label.Format(4, 12)); // from the template again, not from "Score 3, best 10"
            Assert.Equal("Score 4, best 12", text.text);
            // A key that is missing from the table is shown as the key itself.
            label.Text = "txt_missing";
            Assert.Equal("txt_missing", text.text);
            Cleanup(label.gameObject, managerObject);
        }

        [Fact]
        public void SceneTransitLoadsDirectlyOrThroughTheLoadingSceneWithItsBar()
        {
            // Registers the host's scenes, which include LoadingScene.
            Host.Scenes.Register();
            Engine.RegisterScene("HelperTests.SceneA", () => new GameObject("InSceneA"));
            Engine.RegisterScene("HelperTests.SceneB", () => new GameObject("InSceneB"));

            SceneTransitHandler.LoadScene("HelperTests.SceneA");
            Assert.Equal("HelperTests.SceneA", Engine.ActiveScene);
            Assert.Equal("HelperTests.SceneA", SceneTransitHandler.CurrentScene);
            GameObject inA = GameObject.Find("InSceneA");
            Assert.NotNull(inA);

            // The loading scene becomes active at once, and the old scene's objects are already
            // gone.
            SceneTransitHandler.LoadScene("HelperTests.SceneB", viaLoadingScene: true);
            Assert.Equal("LoadingScene", Engine.ActiveScene);
            Assert.True(inA == null);
            Image bar = GameObject.Find("loadingProgress").GetComponent<Image>();
            var fills = new List<float>();
            // Runs at most 30 frames while the loading scene is active, recording the bar's fill
            // each frame until the bar is destroyed.
            for (int frame = 0; frame < 30 && Engine.ActiveScene == "LoadingScene"; frame++)
            {
                Engine.Frame();
                if (bar != null) fills.Add(bar.fillAmount);
            }

            Assert.Equal("HelperTests.SceneB", Engine.ActiveScene);
            Assert.NotNull(GameObject.Find("InSceneB"));
            Assert.True(bar == null);
            // The fill must grow overall and, by the ordering check that follows, never go down.
            Assert.True(fills.Count >= 2 && fills.First() < fills.Last(), "bar: " + string.Join(" ", fills));
            Assert.Equal(fills.OrderBy(f => f), fills);
            Assert.Equal("HelperTests.SceneB", SceneTransitHandler.CurrentScene);
            Assert.Equal("HelperTests.SceneA", SceneTransitHandler.PreviousScene);
            // Once the transition is done, NextScene is reset to an empty string.
            Assert.Equal("", SceneTransitHandler.NextScene);
            Cleanup(GameObject.Find("InSceneB"));
        }
    }
}
