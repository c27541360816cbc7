// Stand-in for the Unity engine: UI components (text, image, button) and the event system.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Button : Behaviour
    {
        public bool interactable { get; set; } = true;
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            List<Action> listeners = new List<Action>();
            public void AddListener(Action call) => listeners.Add(call);
            public void RemoveAllListeners() => listeners.Clear();
            public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
            /// <summary>
            /// Run-time listeners carry over to a clone, unlike Unity, which copies only persistent
            /// listeners.
            /// </summary>
            internal ButtonClickedEvent Copy() => new ButtonClickedEvent { listeners = new List<Action>(listeners) };
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { }
}
