/*
 * Drives a bug-report popup: buttons open and close it, and Send checks the description, shows a
 * sending overlay and, two frames later, passes the text to LogFileReporter. The sent callback
 * clears the field and swaps to a confirmation view. The sent-event subscription is made just
 * before each send and removed in the callback and on destroy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIBugReportPopup : MonoBehaviour
{
	[SerializeField]
	private Button _openPopupButton;

	[SerializeField]
	private GameObject _popupDisplay;

	[SerializeField]
	private GameObject _confirmationDisplay;

	[SerializeField]
	private Button _cancelButton;

	[SerializeField]
	private Button _sendButton;

	[SerializeField]
	private Button _closeConfirmationButton;

	[SerializeField]
	private InputField _inputField;

	[SerializeField]
	private GameObject _sendingOverlay;


	private Text _placeholderText;


	private void Awake()
	{
		_placeholderText = _inputField.placeholder.GetComponent<Text>();

		_openPopupButton.onClick.AddListener(ShowPopup);

		_cancelButton.onClick.AddListener(HidePopup);

		_sendButton.onClick.AddListener(SendBugReport);

		_closeConfirmationButton.onClick.AddListener(CloseConfirmationPopup);
	}

	private void ShowPopup()
	{
		_popupDisplay.SetActive(true);
	}

	private void HidePopup()
	{
		_popupDisplay.SetActive(false);
	}

	private void SendBugReport()
	{
		if (string.IsNullOrEmpty(_inputField.text))
		{
			// An empty description only rewrites the placeholder prompt: nothing is sent and the
			// overlay stays hidden.
			_placeholderText.text = "Please enter a description of the bug";
			return;
		}

		_sendingOverlay.SetActive(true);

		StartCoroutine(SendReportAfterDelay());
	}

	private IEnumerator SendReportAfterDelay()
	{
		// The overlay doesn't show visually while the log file is being assembled and sent which takes a little time
		// Waiting a couple frames ensures the overlay shows before sending
		yield return null;
		yield return null;

		// Subscribing before the call means a sent event raised during SendLogFile is still
		// caught.
		LogFileReporter.LogFileSent += OnLogFileSent;
		LogFileReporter.SendLogFile(_inputField.text);
	}

	private void OnLogFileSent()
	{
		// Unsubscribing first means one subscription handles one report; the next send subscribes
		// again.
		LogFileReporter.LogFileSent -= OnLogFileSent;

		_inputField.text = string.Empty;
		_sendingOverlay.SetActive(false);
		_confirmationDisplay.SetActive(true);
	}

	private void CloseConfirmationPopup()
	{
		_confirmationDisplay.SetActive(false);

		_popupDisplay.SetActive(false);
	}

	private void OnDestroy()
	{
		// Removes the handler from the static event, so a destroyed popup is not called by a later
		// sent event.
		LogFileReporter.LogFileSent -= OnLogFileSent;
	}
}
