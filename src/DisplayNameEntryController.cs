/*
 * Single display-name entry screen reached through static Show and Hide. On submit it checks the
 * name locally and sends it to UserManager. A success, failure or unavailable event then either
 * hides the screen or unlocks the field with feedback.
 */
using Utils;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DisplayNameEntryController : MonoBehaviourSingleton<DisplayNameEntryController>
{
    [SerializeField]
    private Button _button;
    [SerializeField]
    private TextMeshProUGUI _buttonText;
    [SerializeField]
    private InputField _displayName = null;
    [SerializeField]
    private TextMeshProUGUI _feedback = null;
    [SerializeField]
    private ToggledUI _toggledUI;

    /// <summary>
    /// Throws if no instance exists, rather than silently doing nothing.
    /// </summary>
    public static void Show(string reason, string currentName)
    {
        if (!IsInstantiated)
        {
            throw new System.Exception("Trying to show display name entry controller, but it doesn't exist");
        }
        else
        {
            Instance._Show(reason, currentName);
        }
    }

    public static void Hide()
    {
        if (!IsInstantiated)
        {
            throw new System.Exception("Trying to hide display name entry controller, but it doesn't exist");
        }
        else
        {
            Instance._Hide();
        }
    }

    private void Start()
    {
        UserManager.DisplayNameUpdateSucceeded += HandleUpdateSucceeded;
        UserManager.DisplayNameUpdateFailed += HandleUpdateFailure;
        UserManager.DisplayNameUnavailable += HandleNameUnavailable;
        // Each time the UI is shown, the field is reset to the current gamer tag and the feedback
        // is cleared.
        _toggledUI.Shown += RequestDisplayName;
        _button.onClick.AddListener(TrySetDisplayName);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        UserManager.DisplayNameUpdateSucceeded -= HandleUpdateSucceeded;
        UserManager.DisplayNameUpdateFailed -= HandleUpdateFailure;
        UserManager.DisplayNameUnavailable -= HandleNameUnavailable;
    }

    private void _Show(string reason, string currentName)
    {
        _toggledUI.Show(false);
        _feedback.text = reason;
        _feedback.gameObject.SetActive(true);
        // The given name is stripped of characters UserManager treats as invalid before it is
        // placed in the field.
        _displayName.text = UserManager.StripInvalidCharacters(currentName);
    }

    private void _Hide()
    {
        _toggledUI.Hide();
    }

    /// <summary>
    /// Public overload matching the ToggledUI.Shown signature; the argument is not used.
    /// </summary>
    public void RequestDisplayName(ToggledUI ui)
    {
        RequestDisplayName();
    }

    private void RequestDisplayName()
    {
        _displayName.text = UserManager.StripInvalidCharacters(UserManager.CurrentUser.GamerTag);
        _displayName.interactable = true;
        _button.interactable = true;
        _buttonText.text = "Submit";
        _feedback.text = string.Empty;
        _feedback.gameObject.SetActive(false);
    }

    private void TrySetDisplayName()
    {
        // The field and button stay locked while a request is pending, so a second submit cannot
        // be sent. The failure and unavailable handlers unlock them, and so does showing the
        // screen again.
        _buttonText.text = "Checking...";
        _button.interactable = false;
        _displayName.interactable = false;

        if (UserManager.IsValidDisplayName(_displayName.text))
        {
            UserManager.UpdateDisplayName(_displayName.text);
        }
        else
        {
            // A name that fails the local check takes the same path as a server failure, so the
            // field unlocks and shows the message.
            HandleUpdateFailure("That display name contains invalid characters");
        }
    }

    private void HandleNameUnavailable()
    {
        _feedback.text = "That display name is unavailable";
        _feedback.gameObject.SetActive(true);
        _displayName.interactable = true;
        _displayName.ActivateInputField();
        _displayName.Select();
        _buttonText.text = "Submit";
        _button.interactable = true;
    }

    private void HandleUpdateSucceeded(string obj)
    {
        // Records under the HasEditedDisplayName key that the player has set a name, then hides
        // the screen.
        PlayerPrefsManager.SaveValue("HasEditedDisplayName", true);
        _toggledUI.Hide();
    }

    private void HandleUpdateFailure(string error)
    {
        _feedback.text = error;
        _feedback.gameObject.SetActive(true);
        _displayName.interactable = true;
        _displayName.ActivateInputField();
        _displayName.Select();
        _buttonText.text = "Submit";
        _button.interactable = true;
    }
}
