/*
 * Keeps a TextMeshPro label in step with the current user's gamer tag. It sets the text on Awake
 * and again each time a display-name update succeeds. The handler ignores the name it is passed
 * and re-reads UserManager.CurrentUser.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class SetDisplayNameOnAwake : MonoBehaviour
{
    private TextMeshProUGUI _displayname;

    private void Awake()
    {
        _displayname = GetComponent<TextMeshProUGUI>();
        _displayname.text = UserManager.CurrentUser.GamerTag;

        // Registered on a static event, so it is removed again in OnDestroy.
        UserManager.DisplayNameUpdateSucceeded += OnDisplayNameUpdateSucceeded;
    }

    private void OnDestroy()
    {
        UserManager.DisplayNameUpdateSucceeded -= OnDisplayNameUpdateSucceeded;
    }

    private void OnDisplayNameUpdateSucceeded(string newDisplayname)
    {
        _displayname.text = UserManager.CurrentUser.GamerTag;
    }
}
