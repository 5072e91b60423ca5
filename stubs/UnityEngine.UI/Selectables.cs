// Stand-in for Unity's UI controls (UnityEngine.UI Selectable, Button, InputField, Dropdown): only what the
// project's scripts call. Button.onClick.Invoke() is a click; pointer calls keep the pressed state.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour, IPointerEnterHandler
    {
        bool pointerDown, pointerInside;

        public bool interactable = true;

        /// <summary>As in Unity: pressed while the pointer that went down on it is inside it (a simulated
        /// touch calls OnPointerEnter, then OnPointerDown).</summary>
        protected bool IsPressed() { return isActiveAndEnabled && pointerInside && pointerDown; }

        protected virtual void OnEnable() { }

        public virtual void OnPointerDown(PointerEventData eventData) { pointerDown = true; }

        public virtual void OnPointerUp(PointerEventData eventData) { pointerDown = false; }

        public virtual void OnPointerEnter(PointerEventData eventData) { pointerInside = true; }

        public virtual void OnPointerExit(PointerEventData eventData) { pointerInside = false; }

        /// <summary>Listeners added at run time are not copied by Instantiate, as in Unity: a clone makes
        /// its own event on first use (the owner id of a copy differs from its own).</summary>
        protected T Own<T>(ref T e, ref int ownerId) where T : class, new()
        {
            if (e == null || ownerId != GetInstanceID())
            {
                e = new T();
                ownerId = GetInstanceID();
            }
            return e;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent click;
        int clickOwner;

        public ButtonClickedEvent onClick { get { return Own(ref click, ref clickOwner); } }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

        static InputField focused;

        public ContentType contentType;

        public string text = "";

        public bool isFocused { get { return focused == this && isActiveAndEnabled; } }

        /// <summary>A click focuses the field (and takes the focus from any other).</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) focused = this;
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;

            public OptionData(string text) { this.text = text; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        int selected, changedOwner;
        DropdownEvent changed;
        List<OptionData> optionList = new List<OptionData>();

        public Text captionText;

        public DropdownEvent onValueChanged { get { return Own(ref changed, ref changedOwner); } }

        /// <summary>Setting the options shows the selected one in the caption.</summary>
        public List<OptionData> options
        {
            get { return optionList; }
            set { optionList = value; ShowValue(); }
        }

        /// <summary>Setting a different value shows it in the caption and fires onValueChanged, as Unity's does.</summary>
        public int value
        {
            get { return selected; }
            set
            {
                if (value == selected || optionList.Count == 0) return;
                selected = Mathf.Clamp(value, 0, optionList.Count - 1);
                ShowValue();
                onValueChanged.Invoke(selected);
            }
        }

        public void AddOptions(List<string> names)
        {
            foreach (var n in names) optionList.Add(new OptionData(n));
            ShowValue();
        }

        void ShowValue()
        {
            if (captionText == null) return;
            captionText.text = optionList.Count > 0 ? optionList[Mathf.Clamp(selected, 0, optionList.Count - 1)].text : "";
        }
    }
}
