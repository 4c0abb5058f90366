using UnityEngine;

/// <summary>
/// A named sound of the AudioManager; its source is added when the manager wakes.
/// </summary>
[System.Serializable]
public class Sound {
    public string name;
    public bool loop;

    [HideInInspector] public AudioSource source;
}
