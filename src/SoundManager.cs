/*
 * Keeps its object alive across scene loads once Start has run.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

    void Start() {
        DontDestroyOnLoad(this);
    }
}
