// Stand-in for the Unity engine (not Unity's code): the UI state that scripts read back (Image,
// Text, Button) and the event types. A click is the host's part: onClick.Invoke(), after
// EventSystem.current.SetSelectedGameObject(button) where the script reads the selection.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void Invoke() { foreach (UnityAction a in listeners.ToList()) a(); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public bool interactable = true;
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
        void OnEnable() { current = this; }
    }
}
