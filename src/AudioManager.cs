using UnityEngine;

/// <summary>
/// Plays named sounds, each through its own AudioSource; survives scene loads and a second copy
/// destroys itself.
/// </summary>
public class AudioManager : MonoBehaviour {

    public static AudioManager instance;

    public Sound[] sounds;

    private void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else if (instance != this) {
            Destroy(gameObject);
            return;
        }
        foreach (Sound s in sounds) {
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.loop = s.loop;
        }
    }

    Sound Find(string name) {
        return System.Array.Find(sounds, s => s.name == name);
    }

    public void Play(string name) {
        Find(name).source.Play();
    }

    public void Stop(string name) {
        Find(name).source.Stop();
    }

    /// <summary>
    /// The pitch follows the speed, so at twice the start speed the sound plays an octave higher.
    /// </summary>
    public void pitchAdjust(string name, float speed, float startSpeed) {
        Find(name).source.pitch = speed / startSpeed;
    }

    public void pitchReset(string name) {
        Find(name).source.pitch = 1;
    }
}
