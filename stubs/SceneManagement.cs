// Stand-in for the engine's scene loading (UnityEngine.SceneManagement): the start registers each scene
// by name, in build order, with the code that builds it; a load takes effect at the next frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement {

public struct Scene {
    public string name;
    public int buildIndex;
}

public static class SceneManager {
    static List<(string name, Action build)> scenes = new List<(string, Action)>();
    static Scene active;
    static int? pending;

    public static void Register(string name, Action build) {
        scenes.Add((name, build));
    }

    internal static void Clear() {
        scenes.Clear();
        pending = null;
    }

    public static void LoadScene(string sceneName) {
        pending = scenes.FindIndex(s => s.name == sceneName);
    }

    public static void LoadScene(int sceneBuildIndex) {
        pending = sceneBuildIndex;
    }

    public static Scene GetActiveScene() {
        return active;
    }

    // Destroys every object not kept by DontDestroyOnLoad, then builds the scene asked for.
    internal static void LoadPending() {
        if (pending is int index) {
            pending = null;
            GameObject.scene.Where(g => !g.keep && g.transform.parent == null).ToList().ForEach(Object.Destroy);
            active = new Scene { name = scenes[index].name, buildIndex = index };
            Time.timeSinceLevelLoad = 0;
            scenes[index].build();
        }
    }
}
}
