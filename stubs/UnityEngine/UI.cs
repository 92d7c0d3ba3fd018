// Stand-in for the Unity engine (library): UnityEngine.Events, .EventSystems and .UI. Nothing renders; the start
// prints the active texts as the screen and clicks through the pointer handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke() { foreach (var c in calls.ToList()) Guard(() => c()); }

        /// <summary>As in Unity, an exception in a listener is logged and the others still run.</summary>
        internal static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke(T0 arg0) { foreach (var c in calls.ToList()) UnityEvent.Guard(() => c(arg0)); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public InputButton button { get; set; }
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        GameObject selected;

        public GameObject currentSelectedGameObject { get { return selected ? selected : null; } }

        void OnEnable() { current = this; }

        /// <summary>
        /// Both overloads only store the object and send no select or deselect events to handlers,
        /// unlike Unity's EventSystem, which sends them.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { this.selected = selected; }
        public void SetSelectedGameObject(GameObject selected) { this.selected = selected; }
    }

    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] Color colorValue = Color.white;
        public Color color { get { return colorValue; } set { colorValue = value; } }
    }

    public class Text : Graphic
    {
        [SerializeField] string textValue = "";
        [SerializeField] TextAnchor alignmentValue;
        public string text { get { return textValue; } set { textValue = value ?? ""; } }
        public TextAnchor alignment { get { return alignmentValue; } set { alignmentValue = value; } }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite spriteValue;
        [SerializeField] float fillAmountValue = 1f;
        public Sprite sprite { get { return spriteValue; } set { spriteValue = value; } }
        public float fillAmount { get { return fillAmountValue; } set { fillAmountValue = Math.Clamp(value, 0f, 1f); } }
    }

    public class Shadow : UIBehaviour
    {
        [SerializeField] Color effectColorValue = new Color(0, 0, 0, 0.5f);
        public Color effectColor { get { return effectColorValue; } set { effectColorValue = value; } }
    }

    public class Outline : Shadow { }

    /// <summary>Selectables in hierarchy order; FindSelectableOnDown is the next active, interactable one.</summary>
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool interactableValue = true;
        public bool interactable { get { return interactableValue; } set { interactableValue = value; } }
        public Image image { get { return GetComponent<Image>(); } }

        public virtual void Select()
        {
            if (EventSystem.current) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public Selectable FindSelectableOnDown()
        {
            // Unity picks the next selectable from navigation settings and screen positions, but
            // here only the order FindObjectsOfType returns decides, and the last one in that
            // order gets null.
            var all = FindObjectsOfType<Selectable>();
            int i = Array.IndexOf(all, this);
            return all.Skip(i + 1).FirstOrDefault(s => s.interactable && s.enabled);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged { get; } = new ToggleEvent();
        [SerializeField] bool isOnValue;

        /// <summary>Raises onValueChanged only when the value changes.</summary>
        public bool isOn
        {
            get { return isOnValue; }
            set { if (isOnValue == value) return; isOnValue = value; onValueChanged.Invoke(value); }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled && interactable) isOn = !isOn;
        }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        public class SubmitEvent : UnityEvent<string> { }
        /// <summary>Raised when typing ends (Enter); the start raises it after a typed line.</summary>
        public SubmitEvent onEndEdit { get; } = new SubmitEvent();
        [SerializeField] string textValue = "";
        public string text { get { return textValue; } set { textValue = value ?? ""; } }

        /// <summary>
        /// Only selects the object and starts no editing session, unlike Unity.
        /// </summary>
        public void ActivateInputField() { Select(); }

        public virtual void OnPointerClick(PointerEventData eventData) { if (interactable) Select(); }
    }

    public class Slider : Selectable
    {
        [SerializeField] float valueValue;
        /// <summary>
        /// The value is kept as given, where Unity's Slider clamps it to its minValue to maxValue
        /// range and raises onValueChanged.
        /// </summary>
        public float value { get { return valueValue; } set { valueValue = value; } }
    }
}
