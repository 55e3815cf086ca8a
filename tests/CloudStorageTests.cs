/*
 * Loads the Game scene in-process with a new save folder as the persistent data path, captures
 * console output, and drives CloudStorageManager through an upload, a bucket list, an object list,
 * a fetch and a delete. The results are checked only through the printed log and the .mp4 files
 * under the save's s3/squat-challenge folder.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class CloudStorageTests
    {
        [Fact]
        public void CloudStorageListsGetsAndDeletesBucketObjects()
        {
            string save = HostRun.NewSave();
            // The upload lands under this folder in s3/squat-challenge, which is where the object
            // key is read back from.
            Application.persistentDataPath = save;
            Host.Scenes.Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
            TextWriter console = Console.Out;
            var log = new StringWriter();
            // The manager's answers are checked only as console text, so Console.Out is swapped
            // for a StringWriter until the finally block restores it.
            Console.SetOut(log);
            try
            {
                Engine.RunSeconds(1);
                string clip = Path.Combine(save, "clip.mp4");
                File.WriteAllText(clip, "video");
                CloudStorageManager storage = CloudStorageManager.Instance;
                storage.PostFile(clip);
                Engine.RunSeconds(0.1f);
                // Single throws unless exactly one .mp4 was stored, so this also checks that the
                // upload made one object.
                string key = Path.GetFileName(Directory.GetFiles(Path.Combine(save, "s3", "squat-challenge"), "*.mp4").Single());

                storage.GetBucketList();
                storage.GetObjects();
                // GetObject is non-public and is reached by reflection.
                typeof(CloudStorageManager).GetMethod("GetObject", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(storage, new object[] { key });
                Engine.RunSeconds(0.1f);
                storage.DeleteObject(key);
                Engine.RunSeconds(0.1f);

                string output = log.ToString();
                Assert.Contains("bucket = squat-challenge", output);
                Assert.Contains("Got Response. Printing now\n" + key + "\n", output);
                Assert.Contains("fetching " + key + " from bucket squat-challenge", output);
                Assert.Contains("deleted objects: \n" + key + "\n", output);
                Assert.DoesNotContain("\nException: ", output);
                Assert.Empty(Directory.GetFiles(Path.Combine(save, "s3", "squat-challenge"), "*.mp4"));
            }
            finally
            {
                Console.SetOut(console);
                // Every root object is destroyed and a frame is run so the deferred destroys
                // finish before the next Engine test.
                foreach (GameObject root in Engine.AllObjects.Where(o => o.transform.parent == null)) UnityEngine.Object.Destroy(root);
                Engine.Frame();
            }
        }
    }
}
