/*
 * Waits 1.5 s after start, then shows the tutorial panel unless the PlayerPrefs key already
 * exists. Ticking the toggle stores the key; unticking deletes it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// show at start up if player has not checked "don't show again"
public class TutorialPopup : MonoBehaviour
{
    [SerializeField] private ToggledUI _popup;
    [SerializeField] private Toggle _dontShowAgain;

    private const string HAS_SEEN_TUTORIAL_KEY = "HasSeenTutorial";

    IEnumerator Start()
    {
        yield return new WaitForSeconds(1.5f);

        if (!PlayerPrefs.HasKey(HAS_SEEN_TUTORIAL_KEY))
        {
            _popup.Show();
        }

        // The toggle is reset before the listener is attached, so the reset itself never writes or
        // deletes the key.
        _dontShowAgain.isOn = false;
        _dontShowAgain.onValueChanged.AddListener(ToggleDontShowAgain);
    }

    void ToggleDontShowAgain(bool isOn)
    {
        if (isOn)
        {
            PlayerPrefs.SetInt(HAS_SEEN_TUTORIAL_KEY, 1);
        }
        else if (PlayerPrefs.HasKey(HAS_SEEN_TUTORIAL_KEY))
        {
            PlayerPrefs.DeleteKey(HAS_SEEN_TUTORIAL_KEY);
        }
    }
}
