// The start: plays the engine's part for the game. It applies the host settings, starts the game
// server stand-in unless --server names one, registers the scenes, loads InitScene, and runs frames
// as the typed commands on standard input ask.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Program
    {
        const string Usage = "usage: dotnet run --project host [-- --save DIR] [--server URL] [--version V] [--language SystemLanguage] [--memory MB] [--network wifi|carrier|none] [--notification]";

        public static int Main(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            string server = null;
            bool fromNotification = false;
            Application.persistentDataPath = "save";
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--save": Application.persistentDataPath = value; break;
                    case "--server": server = value; break;
                    case "--version": Application.version = value; break;
                    case "--language":
                        if (!Enum.TryParse(value, out SystemLanguage language) || !Enum.IsDefined(language)) goto default;
                        Application.systemLanguage = language;
                        break;
                    case "--memory": SystemInfo.systemMemorySize = int.Parse(value); break;
                    case "--network":
                        Application.internetReachability = value == "wifi" ? NetworkReachability.ReachableViaLocalAreaNetwork
                            : value == "carrier" ? NetworkReachability.ReachableViaCarrierDataNetwork : NetworkReachability.NotReachable;
                        break;
                    case "--notification": fromNotification = true; continue;
                    default: Console.Error.WriteLine(Usage); return 2;
                }
                i++;
            }

            if (fromNotification) Unity.Notifications.Android.AndroidNotificationCenter.OpenFromLastScheduled();
            CynoraServer ownServer = server == null ? CynoraServer.Start(0) : null;
            Scenes.ServerUrl = (server ?? ownServer.Url).TrimEnd('/');
            Console.WriteLine("host: save " + Application.persistentDataPath + ", server " + Scenes.ServerUrl);
            Scenes.Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene("InitScene");

            string line;
            while (!Engine.HasQuit && (line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                try { Run(line); }
                catch (Exception e) { Console.WriteLine("host: " + e.Message); }
            }
            Engine.Quit();
            ownServer?.Dispose();
            return 0;
        }

        static void Run(string line)
        {
            string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
            switch (words[0])
            {
                case "wait": Engine.RunSeconds(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                case "click": Click(rest); break;
                case "set": SetValue(rest); break;
                case "camera": WebCamTexture.SetPerson(rest == "off" ? null : ReadPerson(rest)); break;
                case "permission": AndroidPermissionsManager.SetAnswer(rest == "grant"); break;
                case "screen": Console.Write(Screen()); break;
                case "pause": Engine.Pause(true); break;
                case "resume": Engine.Pause(false); break;
                case "quit": Engine.Quit(); break;
                default: Console.WriteLine("host: unknown command " + words[0]); break;
            }
        }

        /// <summary>An active object whose name, or path ending, is given.</summary>
        static T FindActive<T>(string path) where T : Component
        {
            foreach (GameObject go in Engine.AllObjects)
            {
                string goPath = PathOf(go);
                if (!go.activeInHierarchy || (goPath != path && !goPath.EndsWith("/" + path))) continue;
                T component = go.GetComponent<T>();
                if (component != null) return component;
            }
            throw new ArgumentException("no active " + typeof(T).Name + " named " + path);
        }

        static string PathOf(GameObject go) => go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

        static void Click(string name)
        {
            Button button = FindActive<Button>(name);
            if (!button.interactable) throw new ArgumentException(name + " is not interactable");
            button.onClick.Invoke();
        }

        static void SetValue(string rest)
        {
            string[] parts = rest.Split(' ', 2);
            string name = parts[0], value = parts.Length > 1 ? parts[1] : string.Empty;
            GameObject go = FindActive<Transform>(name).gameObject;
            if (go.GetComponent<Slider>() is Slider slider) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
            else if (go.GetComponent<Toggle>() is Toggle toggle) toggle.isOn = value == "on" || value == "true" || value == "1";
            else if (go.GetComponent<InputField>() is InputField input) input.text = value;
            else throw new ArgumentException(name + " is no slider, toggle or input field");
        }

        /// <summary>
        /// A person file: one camera frame a line, 17 keypoints "x y score" in PoseNet order in camera
        /// pixels; a blank line is an empty frame; '#' starts a comment.
        /// </summary>
        public static List<Vector3[]> ReadPerson(string file)
        {
            var frames = new List<Vector3[]>();
            foreach (string raw in File.ReadAllLines(file))
            {
                if (raw.TrimStart().StartsWith("#")) continue;
                string text = raw.Split('#')[0];
                float[] numbers = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
                if (numbers.Length != 0 && numbers.Length != 51) throw new FormatException(file + ": a frame needs 17 keypoints of x y score");
                frames.Add(Enumerable.Range(0, numbers.Length / 3).Select(k => new Vector3(numbers[3 * k], numbers[3 * k + 1], numbers[3 * k + 2])).ToArray());
            }
            return frames;
        }

        /// <summary>The AppStage, the character and balloon, then each active object under the canvases with its UI values.</summary>
        public static string Screen()
        {
            var text = new StringBuilder();
            if (GameSetting.Instance != null)
            {
                text.AppendLine("AppStage: " + GameSetting.Instance.AppStage);
                Animator character = GameSetting.Instance.CharacterAnimator;
                float turn = character.transform.localEulerAngles.y;
                text.AppendLine("character: " + character.GetCurrentAnimatorClipInfo(0)[0].clip.name + (turn != 0f ? " turned " + Number(turn) : ""));
                GameSceneHandler scene = GameSetting.Instance.GameSceneHandler;
                text.AppendLine("balloon: " + (scene.SuccessedBall.gameObject.activeSelf ? "popped" : "scale " + Number(scene.NormalBall.localScale.x)));
            }
            foreach (GameObject root in Engine.AllObjects.Where(o => o.transform.parent == null && o.name.EndsWith("Canvas") && o.activeInHierarchy))
                Describe(root, 0, text);
            return text.ToString();
        }

        /// <summary>Writes the object if it or an active object under it is a UI object; false when nothing was written.</summary>
        static bool Describe(GameObject go, int depth, StringBuilder text)
        {
            var line = new StringBuilder();
            if (go.GetComponent<Text>() is Text label) line.Append(" \"").Append(label.text).Append('"');
            if (go.GetComponent<InputField>() is InputField input) line.Append(" input \"").Append(input.text).Append('"');
            if (go.GetComponent<Slider>() is Slider slider) line.Append(" slider ").Append(Number(slider.value));
            if (go.GetComponent<Toggle>() is Toggle toggle) line.Append(" toggle ").Append(toggle.isOn ? "on" : "off");
            if (go.GetComponent<Button>() is Button button) line.Append(button.interactable ? " [button]" : " [button, disabled]");
            if (go.GetComponent<Image>() is Image image)
            {
                if (!(go.GetComponent<Button>() is Button)) line.Append(" [image]");
                if (image.fillAmount != 1f) line.Append(" fill ").Append(Number(image.fillAmount));
                if (image.sprite != null) line.Append(" sprite ").Append(image.sprite.name);
            }
            var children = new StringBuilder();
            foreach (Transform child in go.transform)
                if (child.gameObject.activeInHierarchy) Describe(child.gameObject, depth + 1, children);
            if (line.Length == 0 && children.Length == 0) return false;
            text.Append(' ', depth * 2).Append(go.name).Append(line).AppendLine().Append(children);
            return true;
        }

        static string Number(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
