// Stand-in for the engine's UI (UnityEngine.UI and its canvas and click events): texts, images and
// buttons that the start program shows and clicks.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events {

public class UnityEvent {
    List<Action> listeners = new List<Action>();

    public void AddListener(Action call) => listeners.Add(call);
    public void Invoke() => new List<Action>(listeners).ForEach(Host.Safe);
}
}

namespace UnityEngine {

public class Canvas : Behaviour { }
}

namespace UnityEngine.UI {

public class Text : Behaviour {
    public string text = "";
}

public class Image : Behaviour { }

public class Button : Behaviour {
    public bool interactable = true;
    public UnityEvent onClick = new UnityEvent();
}
}
