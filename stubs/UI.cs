// Stand-in for Unity's UI packages (UnityEngine.Events, UnityEngine.UI, UnityEngine.EventSystems)
// and TextMeshPro (TMPro): only the members that src/ calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    /// <summary>
    /// Persistent calls are the ones a scene sets up (a target and a method, with an optional
    /// argument); a copy keeps them, pointed at the copy. Runtime listeners are not copied.
    /// </summary>
    public class UnityEventBase
    {
        List<(Object target, string method, object argument)> _persistent = new List<(Object, string, object)>();
        protected List<Delegate> _runtime = new List<Delegate>();

        public void AddPersistentListener(Object target, string method, object argument = null) => _persistent.Add((target, method, argument));

        public void RemoveAllListeners() => _runtime.Clear();

        protected void InvokePersistent()
        {
            // Each persistent call gets only its stored argument, or none. The value passed to
            // UnityEvent<T>.Invoke reaches runtime listeners alone, whereas Unity can also pass it
            // to a persistent call set up as dynamic.
            foreach (var (target, method, argument) in _persistent.ToList())
                target.GetType().GetMethods().First(m => m.Name == method && m.GetParameters().Length == (argument == null ? 0 : 1))
                    .Invoke(target, argument == null ? null : new[] { argument });
        }

        internal UnityEventBase Clone(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy._persistent = _persistent.Select(p => (remap(p.target), p.method, p.argument)).ToList();
            copy._runtime = new List<Delegate>();
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(Action call) => _runtime.Add(call);

        public void Invoke()
        {
            InvokePersistent();
            foreach (Action call in _runtime.ToList()) call();
        }
    }

    public class UnityEvent<T> : UnityEventBase
    {
        public void AddListener(Action<T> call) => _runtime.Add(call);

        public void Invoke(T value)
        {
            InvokePersistent();
            foreach (Action<T> call in _runtime.ToList()) call(value);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }

    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool fillCenter = true;
        public float fillAmount = 1;
    }

    public class Selectable : Component
    {
        public bool interactable = true;

        public Image image => GetComponent<Image>();

        /// <summary>A CanvasGroup above that is not interactable blocks the control, as in Unity.</summary>
        public bool IsInteractable()
        {
            // Every CanvasGroup up to the root counts, because this CanvasGroup has no
            // ignoreParentGroups; in Unity that flag stops the walk at its group.
            for (Transform t = transform; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup g && !g.interactable) return false;
            return interactable;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public Events.UnityEvent<bool> onValueChanged = new Events.UnityEvent<bool>();
        bool _isOn;

        /// <summary>Setting a new value sends onValueChanged.</summary>
        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable()) isOn = !isOn;
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
        public void SetText(string value) => text = value;
    }
}
