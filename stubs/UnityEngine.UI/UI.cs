// Stand-in for UnityEngine.UI (headless engine): graphics and controls as state, with their events raised on change.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    #region Graphics

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public bool preserveAspect { get; set; }
        public float fillAmount
        {
            get => _fillAmount;
            set => _fillAmount = Mathf.Clamp01(value);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        private string _text = "";

        public virtual string text
        {
            get => _text;
            set => _text = value ?? "";
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }

    #endregion

    #region Controls

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        private bool _interactable = true;

        public bool interactable
        {
            get => _interactable;
            // Setting false leaves the selection alone here. Unity clears the EventSystem's
            // selection when the control being switched off is the selected one.
            set => _interactable = value;
        }

        /// <summary>Interactable, and no CanvasGroup above forbids interaction.</summary>
        public virtual bool IsInteractable()
        {
            if (!_interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group == null || !group.enabled) continue;
                if (!group.interactable) return false;
                if (group.ignoreParentGroups) break;
            }
            return true;
        }

        public virtual void Select()
        {
            var system = EventSystem.current;
            if (system != null) system.SetSelectedGameObject(gameObject);
        }

        /// <summary>Makes a child object carrying a text component, as the default control's child would be.</summary>
        internal T MakeChildText<T>(string name) where T : Component
        {
            var child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(transform, false);
            return child.AddComponent<T>();
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => _onClick;
            set => _onClick = value;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            _onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        private bool _isOn;
        private ToggleGroup _group;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public ToggleGroup group
        {
            get => _group;
            set
            {
                // This stub registers the toggle even while it is inactive, and nothing
                // unregisters it on disable. Unity registers only an active toggle and drops it
                // from the group in OnDisable.
                if (_group == value) return;
                if (_group != null) _group.UnregisterToggle(this);
                _group = value;
                if (_group != null)
                {
                    _group.RegisterToggle(this);
                    if (_isOn) _group.NotifyToggleOn(this);
                }
            }
        }

        /// <summary>Setting a new value raises onValueChanged; in a group that may not be switched off the last one on stays on.</summary>
        public bool isOn
        {
            get => _isOn;
            set
            {
                // This rule applies here even while the group or toggle is inactive, and a refused
                // switch-off raises no event. Unity applies it only with both active, and then
                // invokes onValueChanged with true.
                if (!value && _group != null && !_group.allowSwitchOff && !_group.AnyOtherOn(this)) value = true;
                if (value == _isOn) return;
                _isOn = value;
                if (value && _group != null) _group.NotifyToggleOn(this);
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        private readonly List<Toggle> _toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!_toggles.Contains(toggle)) _toggles.Add(toggle);
        }

        internal void UnregisterToggle(Toggle toggle) => _toggles.Remove(toggle);

        internal bool AnyOtherOn(Toggle toggle) => _toggles.Exists(t => t != toggle && t.isOn);

        /// <summary>Turns every other toggle of the group off.</summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (var other in _toggles.ToArray())
                if (other != toggle && other.isOn) other.isOn = false;
        }

        public bool AnyTogglesOn() => _toggles.Exists(t => t.isOn);

        public IEnumerable<Toggle> ActiveToggles() => _toggles.FindAll(t => t.isOn);

        public void SetAllTogglesOff()
        {
            bool allow = allowSwitchOff;
            allowSwitchOff = true;
            foreach (var t in _toggles.ToArray()) t.isOn = false;
            allowSwitchOff = allow;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        private float _minValue;
        private float _maxValue = 1f;
        private bool _wholeNumbers;
        private float _value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue
        {
            get => _minValue;
            set { _minValue = value; Set(_value); }
        }

        public float maxValue
        {
            get => _maxValue;
            set { _maxValue = value; Set(_value); }
        }

        public bool wholeNumbers
        {
            get => _wholeNumbers;
            set { _wholeNumbers = value; Set(_value); }
        }

        /// <summary>Clamped to [minValue, maxValue] (rounded with wholeNumbers); a change raises onValueChanged.</summary>
        public float value
        {
            get => _wholeNumbers ? Mathf.Round(_value) : _value;
            set => Set(value);
        }

        public float normalizedValue
        {
            get => Mathf.Approximately(_minValue, _maxValue) ? 0f : Mathf.InverseLerp(_minValue, _maxValue, value);
            set => this.value = Mathf.Lerp(_minValue, _maxValue, value);
        }

        private void Set(float input)
        {
            float v = Mathf.Clamp(input, Mathf.Min(_minValue, _maxValue), Mathf.Max(_minValue, _maxValue));
            if (_wholeNumbers) v = Mathf.Round(v);
            if (v == _value) return;
            _value = v;
            onValueChanged.Invoke(v);
        }
    }

    /// <summary>What InputField and TMP_InputField share: the text and its events, the placeholder, and the text that shows it.</summary>
    public abstract class InputFieldBase<TText, TChild> : Selectable where TText : Graphic where TChild : TText
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        private string _text = "";
        private Graphic _placeholder;
        private TText _textComponent;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public int characterLimit { get; set; }
        public bool isFocused { get; private set; }

        /// <summary>The placeholder graphic, shown while the text is empty (a blank "Placeholder" child if none was set).</summary>
        public Graphic placeholder
        {
            get
            {
                // Unity returns null when no placeholder was assigned. This stub creates one, as
                // textComponent below also does.
                if (_placeholder == null) { _placeholder = MakeChildText<TChild>("Placeholder"); Refresh(); }
                return _placeholder;
            }
            set { _placeholder = value; Refresh(); }
        }

        /// <summary>The text component that shows the content (a blank "Text" child if none was set).</summary>
        public TText textComponent
        {
            get
            {
                if (_textComponent == null) { _textComponent = MakeChildText<TChild>("Text"); Refresh(); }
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
                // Here contentType only masks Password text. Unity also filters characters for
                // IntegerNumber, DecimalNumber, Alphanumeric and the other validated types, and
                // strips newlines in single-line fields.
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == _text) return;
                _text = v;
                Refresh();
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>Writes the content into the text that shows it.</summary>
        protected abstract void Show(TText target, string content);

        private void Refresh()
        {
            if (_textComponent == null && _text.Length > 0) _textComponent = MakeChildText<TChild>("Text");
            if (_textComponent != null) Show(_textComponent, _text);
            if (_placeholder != null) _placeholder.enabled = _text.Length == 0;
        }

        /// <summary>Takes the focus (Focused is called when the field did not have it).</summary>
        public void ActivateInputField()
        {
            // Focus is taken at once here. Unity only marks the field, focuses it on its next
            // Update, and returns early when no text component is assigned.
            if (!IsActive() || !IsInteractable() || isFocused) return;
            isFocused = true;
            Focused();
        }

        protected virtual void Focused() { }

        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(_text);
        }
    }

    public class InputField : InputFieldBase<Text, Text>
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

        public ContentType contentType { get; set; }

        protected override void Show(Text target, string content) => target.text = contentType == ContentType.Password ? new string('*', content.Length) : content;
    }

    /// <summary>What Dropdown and TMP_Dropdown share: the options, the chosen one and its event, and the caption that shows it.</summary>
    public abstract class DropdownBase<TText, TChild> : Selectable where TText : Graphic where TChild : TText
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
        private TText _captionText;

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public List<OptionData> options
        {
            get => _options;
            set { _options = value ?? new List<OptionData>(); RefreshShownValue(); }
        }

        /// <summary>The text showing the chosen option (a blank "Label" child if none was set).</summary>
        public TText captionText
        {
            get { if (_captionText == null) _captionText = MakeChildText<TChild>("Label"); return _captionText; }
            set => _captionText = value;
        }

        /// <summary>Clamped to the options; a change raises onValueChanged (ignored while there are no options).</summary>
        public int value
        {
            get => _value;
            set
            {
                // Unity compares before clamping, so setting 5 on two options already at 1 still
                // raises onValueChanged there. This stub compares after clamping and stays silent.
                if (_options.Count == 0) return;
                int v = Mathf.Clamp(value, 0, _options.Count - 1);
                if (v == _value) return;
                _value = v;
                RefreshShownValue();
                onValueChanged.Invoke(_value);
            }
        }

        /// <summary>Writes the chosen option into the caption.</summary>
        protected abstract void Show(TText caption, string content);

        public void RefreshShownValue()
        {
            // When the options shrink below the chosen index, the caption is empty here. Unity
            // clamps the index and shows the last option.
            Show(captionText, _options.Count > 0 && _value < _options.Count ? _options[Mathf.Max(_value, 0)].text : "");
        }

        public void AddOptions(List<OptionData> options) { _options.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options) { foreach (var s in options) _options.Add(new OptionData(s)); RefreshShownValue(); }
        public void ClearOptions() { _options.Clear(); _value = 0; RefreshShownValue(); }
    }

    public class Dropdown : DropdownBase<Text, Text>
    {
        protected override void Show(Text caption, string content) => caption.text = content;
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        private Vector2 _normalizedPosition;
        private bool _dragging;

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        /// <summary>Scroll position, 0..1 on each axis (headless: state only); a change raises onValueChanged.</summary>
        public Vector2 normalizedPosition
        {
            get => _normalizedPosition;
            set
            {
                var v = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (v == _normalizedPosition) return;
                _normalizedPosition = v;
                onValueChanged.Invoke(v);
            }
        }

        public float horizontalNormalizedPosition
        {
            get => _normalizedPosition.x;
            set => normalizedPosition = new Vector2(value, _normalizedPosition.y);
        }

        public float verticalNormalizedPosition
        {
            get => _normalizedPosition.y;
            set => normalizedPosition = new Vector2(_normalizedPosition.x, value);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            velocity = Vector2.zero;
            _dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null || eventData == null) return;
            var d = eventData.delta;
            // Moving the content here leaves normalizedPosition unchanged and raises no
            // onValueChanged. In Unity the position follows the content and the event fires.
            content.anchoredPosition += new Vector2(horizontal ? d.x : 0f, vertical ? d.y : 0f);
            float dt = Time.deltaTime;
            if (dt > 0f) velocity = new Vector2(horizontal ? d.x / dt : 0f, vertical ? d.y / dt : 0f);
        }

        public virtual void OnEndDrag(PointerEventData eventData) => _dragging = false;

        /// <summary>Inertia: once let go, the content keeps moving with the velocity, which decays to zero.</summary>
        private void LateUpdate()
        {
            if (velocity == Vector2.zero || _dragging) return;
            float dt = Time.deltaTime;
            if (!inertia) { velocity = Vector2.zero; return; }
            if (content != null) content.anchoredPosition += velocity * dt;
            var v = velocity * Mathf.Pow(decelerationRate, dt);
            // This stub zeroes the whole vector once its length drops below 1, so (0.8, 0.8), of
            // length about 1.13, keeps moving. Unity zeroes each axis below 1 separately.
            velocity = v.magnitude < 1f ? Vector2.zero : v;
        }
    }

    #endregion
}
