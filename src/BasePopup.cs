/*
 * Base for message popups. It starts hidden, and Display fills in the text and shows it. The close
 * button, Close and disabling all go through the overridable OnCloseClick, so subclasses can hook
 * every way the popup goes away.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BasePopup : MonoBehaviour
{
    [SerializeField]
    private Button _closeButton = null;
    [SerializeField]
    protected TextMeshProUGUI _message = null;

    protected virtual void Reset()
    {
        _closeButton = GetComponentInChildren<Button>();
        _message = GetComponentInChildren<TextMeshProUGUI>();
    }

    protected virtual void Awake()
    {
        // Hides the popup as soon as it loads, so it stays hidden until Display is called.
        gameObject.SetActive(false);
    }

    protected virtual void Start()
    {
        if (_closeButton != null)
        {
            _closeButton.onClick.AddListener(OnCloseClick);
        }
    }

    /// <summary>
    /// Any other deactivation still runs OnCloseClick, so subclass cleanup happens then too.
    /// </summary>
    private void OnDisable()
    {
        OnCloseClick();
    }

    public virtual void Display(string message)
    {
        _message.text = message;
        gameObject.SetActive(true);
    }

    public void Close()
    {
        OnCloseClick();
    }

    protected virtual void OnCloseClick()
    {
        gameObject.SetActive(false);
    }
}
