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

    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        private string _text = "";
        private Graphic _placeholder;
        private TMP_Text _textComponent;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public int characterLimit { get; set; }
        public bool isFocused { get; private set; }

        /// <summary>The placeholder graphic, shown while the text is empty (a blank "Placeholder" child if none was set).</summary>
        public Graphic placeholder
        {
            get
            {
                if (_placeholder == null) { _placeholder = MakeChildText<TextMeshProUGUI>("Placeholder"); Refresh(); }
                return _placeholder;
            }
            set { _placeholder = value; Refresh(); }
        }

        /// <summary>The text component that shows the content (a blank "Text" child if none was set).</summary>
        public TMP_Text textComponent
        {
            get
            {
                if (_textComponent == null) { _textComponent = MakeChildText<TextMeshProUGUI>("Text"); Refresh(); }
                return _textComponent;
            }
            set { _textComponent = value; Refresh(); }
        }

        /// <summary>A change raises onValueChanged.</summary>
        public string text
        {
            get => _text;
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == _text) return;
                _text = v;
                Refresh();
                onValueChanged.Invoke(v);
            }
        }

        private void Refresh()
        {
            if (_textComponent == null && _text.Length > 0) _textComponent = MakeChildText<TextMeshProUGUI>("Text");
            if (_textComponent != null) _textComponent.text = _text;
            if (_placeholder != null) _placeholder.enabled = _text.Length == 0;
        }

        public void ActivateInputField()
        {
            if (IsActive() && IsInteractable()) isFocused = true;
        }

        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(_text);
        }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            [SerializeField] private string _text;
            [SerializeField] private Sprite _image;
            public string text { get => _text; set => _text = value; }
            public Sprite image { get => _image; set => _image = value; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        private List<OptionData> _options = new List<OptionData>();
        private int _value;
        private TMP_Text _captionText;

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public List<OptionData> options
        {
            get => _options;
            set { _options = value ?? new List<OptionData>(); RefreshShownValue(); }
        }

        /// <summary>The text showing the chosen option (a blank "Label" child if none was set).</summary>
        public TMP_Text captionText
        {
            get { if (_captionText == null) _captionText = MakeChildText<TextMeshProUGUI>("Label"); return _captionText; }
            set => _captionText = value;
        }

        /// <summary>Clamped to the options; a change raises onValueChanged (ignored while there are no options).</summary>
        public int value
        {
            get => _value;
            set
            {
                if (_options.Count == 0) return;
                int v = Mathf.Clamp(value, 0, _options.Count - 1);
                if (v == _value) return;
                _value = v;
                RefreshShownValue();
                onValueChanged.Invoke(_value);
            }
        }

        public void RefreshShownValue()
        {
            captionText.text = _options.Count > 0 && _value < _options.Count ? _options[Mathf.Max(_value, 0)].text : "";
        }

        public void AddOptions(List<OptionData> options) { _options.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options) { foreach (var s in options) _options.Add(new OptionData(s)); RefreshShownValue(); }
        public void ClearOptions() { _options.Clear(); _value = 0; RefreshShownValue(); }
    }
}
