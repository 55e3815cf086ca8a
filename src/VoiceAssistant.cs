/*
 * Declares native speech entry points bound through "__Internal": init, speak in English, in
 * Cantonese or in a given language, plus pause, stop, continue and a speaking check. The public
 * methods shown do not call these externs. Each one has an empty body, and IsSpeaking always
 * returns false, so script calls have no effect.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

public class VoiceAssistant: MonoBehaviour {

    /// <summary>
    /// "__Internal" binds to code statically linked into the player, so a missing symbol surfaces
    /// only when that extern is called.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void _InitVoiceAssistant();

    [DllImport("__Internal")]
    private static extern void _SpeakInEnglish(string words);
    [DllImport("__Internal")]
    private static extern void _SpeakInCantonese(string words);

    [DllImport("__Internal")]
    private static extern void _Speak(string words, string lang);

    [DllImport("__Internal")]
    private static extern void _Pause();

    [DllImport("__Internal")]
    private static extern void _Stop();

    [DllImport("__Internal")]
    private static extern void _Continue();


    [DllImport("__Internal")]
    private static extern bool _IsSpeaking();

    public void InitVoiceAssistant() {
    }

    public void SpeakInEnglish(string words) {
    }

    public void SpeakInCantonese(string words) {
    }

    public void Speak(string words, string lang) {
    }

    public void Pause() {
    }

    public void Stop() {
    }

    public void Continue() {
    }

    public bool IsSpeaking() {
        bool _isSpeaking = false;

        return _isSpeaking;
    }
}
