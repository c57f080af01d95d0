// Stand-in for TextMeshPro (TMPro, headless): texts, input field and dropdown as state, with their events raised on change.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private string _text = "";

        public virtual string text
        {
            get => _text;
            set => _text = value ?? "";
        }

        public void SetText(string text) => this.text = text;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : InputFieldBase<TMP_Text, TextMeshProUGUI>
    {
        [Serializable]
        public class SelectionEvent : UnityEvent<string> { }

        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();

        /// <summary>Raised with the text when the field takes the focus.</summary>
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();

        protected override void Focused() => onSelect.Invoke(text);

        protected override void Show(TMP_Text target, string content) => target.text = content;
    }

    public class TMP_Dropdown : DropdownBase<TMP_Text, TextMeshProUGUI>
    {
        protected override void Show(TMP_Text caption, string content) => caption.text = content;
    }
}
