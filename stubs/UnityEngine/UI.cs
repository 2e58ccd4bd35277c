// Stand-in for Unity's UI, events and event system: texts, images, buttons, UnityEvents with
// persistent (scene-bound) listeners, pointer handlers and EventTrigger.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>
    /// A listener bound in the scene: a method of an object, by name, with fixed arguments or, when
    /// there are none, the event's own arguments.
    /// </summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object[] arguments;
    }

    public abstract class UnityEventBase
    {
        List<PersistentCall> _persistent = new List<PersistentCall>();
        protected List<Delegate> listeners = new List<Delegate>();

        public void AddPersistentListener(Object target, string methodName, params object[] arguments) =>
            _persistent.Add(new PersistentCall { target = target, methodName = methodName, arguments = arguments });

        // Instantiate's copy: the scene-bound listeners, aimed at the copies; runtime ones are not kept.
        internal UnityEventBase CloneRemapped(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy._persistent = _persistent.Select(p => new PersistentCall { target = p.target is null ? null : remap(p.target), methodName = p.methodName, arguments = p.arguments }).ToList();
            copy.listeners = new List<Delegate>();
            return copy;
        }

        protected void InvokeAll(params object[] args)
        {
            foreach (var p in _persistent.ToList())
            {
                if (!p.target) continue;
                var callArgs = p.arguments != null && p.arguments.Length > 0 ? p.arguments : args;
                var method = p.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .FirstOrDefault(m => m.Name == p.methodName && m.GetParameters().Length == callArgs.Length)
                    ?? p.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(m => m.Name == p.methodName && m.GetParameters().Length == 0);
                if (method == null) { Debug.LogError("Missing method " + p.target.GetType().Name + "." + p.methodName); continue; }
                try { method.Invoke(p.target, method.GetParameters().Length == 0 ? null : callArgs); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
            foreach (var l in listeners.ToList()) l.DynamicInvoke(args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() => InvokeAll();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0) => InvokeAll(arg0);
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => listeners.Remove(call);
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(arg0, arg1);
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// Here it holds the EventSystem itself; in Unity, currentInputModule is the
        /// BaseInputModule that sent the event.
        /// </summary>
        public readonly EventSystem currentInputModule;
        public BaseEventData(EventSystem eventSystem) { currentInputModule = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public GameObject pointerPress;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public class EventSystem
    {
        public static EventSystem current = new EventSystem();
        // The host sets it: whether the pointer is over a UI object.
        public bool pointerOverGameObject;
        /// <summary>
        /// Unity answers this from the current input module's last pointer raycast, where this stub
        /// only returns the stored flag.
        /// </summary>
        public bool IsPointerOverGameObject() => pointerOverGameObject;
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

    // Its entries run on the matching pointer event.
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [Serializable] public class TriggerEvent : Events.UnityEvent<BaseEventData> { }
        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        /// <summary>
        /// Entries for PointerEnter or PointerExit never run in this stub, since it handles only
        /// down, up and click; Unity's EventTrigger also handles enter, exit, drag, scroll and the
        /// other event types.
        /// </summary>
        void Execute(EventTriggerType id, BaseEventData data)
        {
            foreach (var e in triggers.ToList()) if (e.eventID == id) e.callback.Invoke(data);
        }
        public void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour { public Color color = Color.white; }
    public class Text : Graphic { public string text = ""; }
    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }
    public class Outline : MonoBehaviour { public Color effectColor = new Color(0, 0, 0, 0.5f); }

    [Serializable]
    public struct ColorBlock
    {
        public Color pressedColor;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors = new ColorBlock { pressedColor = new Color(0.78f, 0.78f, 0.78f) };
    }

    // A click invokes onClick only while the button is interactable and active.
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// eventData is ignored here, so any click counts; Unity's Button responds only to the left
        /// pointer button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && isActiveAndEnabled) onClick.Invoke();
        }
    }
}
