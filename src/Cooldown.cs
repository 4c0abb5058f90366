using UnityEngine;

/// <summary>
/// Finished until first started, then again duration seconds after each Start.
/// </summary>
[System.Serializable]
public class Cooldown {

    public float duration;

    private bool started = false;
    private float startedAt;

    public void Start() {
        started = true;
        startedAt = Time.time;
    }

    public bool IsFinished() {
        return !started || Time.time >= startedAt + duration;
    }
}
