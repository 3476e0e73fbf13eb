// Stand-in for Unity's UI and events (not the real engine): the state the game's scripts read and
// write; the start draws it as text and presses the buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToList()) call();
        }

        internal UnityEvent Copy(Func<UnityAction, UnityAction> remap)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType());
            copy.calls.AddRange(calls.Select(remap));
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = string.Empty;
        public Color color = Color.black;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class InputField : Selectable
    {
        public string text = string.Empty;
    }

    public class Toggle : Selectable
    {
        public bool isOn;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}
