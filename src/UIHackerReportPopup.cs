using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Popup for reporting a player, picked from chat channel members and room players, with free text
/// for any other name.
/// </summary>
public class UIHackerReportPopup : MonoBehaviour
{
    /// <summary>
    /// This label is appended after every player name, so a player with exactly this nickname
    /// cannot be told apart from the free-text option.
    /// </summary>
    private const string OTHER_OPTION = "Other";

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
	private InputField _descInputField;

	[SerializeField]
	private InputField _otherNameInputField;

    [SerializeField]
    private TMP_Dropdown _dropDownList;

	[SerializeField]
	private GameObject _sendingOverlay;

    private bool _sendingReport = false;

	private Text _placeholderText;

    private float _timeout = 20f;

	private void Awake()
	{
		_placeholderText = _descInputField.placeholder.GetComponent<Text>();

		_openPopupButton.onClick.AddListener(ShowPopup);

		_cancelButton.onClick.AddListener(HidePopup);

		_sendButton.onClick.AddListener(SendReport);

		_closeConfirmationButton.onClick.AddListener(CloseConfirmationPopup);

        _dropDownList.onValueChanged.AddListener(OptionDropDownChanged);
	}

	private void ShowPopup()
	{
        PopulatePlayerList();
        _otherNameInputField.gameObject.SetActive(_dropDownList.options[_dropDownList.value].text == OTHER_OPTION);
        _popupDisplay.SetActive(true);
	}

	private void HidePopup()
	{
		_popupDisplay.SetActive(false);
	}

    private void PopulatePlayerList()
    {
        // Chat channel names are merged with Photon room nicknames; duplicates are skipped.
        var playerList = ChatManager.PlayersInChannel(string.Empty).ToList();

        // add people in the match
        if (PhotonNetwork.connected && PhotonNetwork.inRoom)
        {
            PhotonPlayer[] all = PhotonNetwork.playerList;

            foreach (PhotonPlayer p in all)
            {
                if (!playerList.Contains(p.NickName))
                {
                    playerList.Add(p.NickName);
                }
            }
        }

        // remove the local player
        if(playerList.Contains(UserManager.CurrentUser.GamerTag))
        {
            playerList.Remove(UserManager.CurrentUser.GamerTag);
        }

        _dropDownList.ClearOptions();
        _dropDownList.AddOptions(playerList);
        // Added directly to options, so it is always last and still shows when the player list is
        // empty.
        _dropDownList.options.Add(new TMP_Dropdown.OptionData(OTHER_OPTION));
        // Setting value to 0 selects the first player, or "Other" when there are no players.
        _dropDownList.value = 0;
        _dropDownList.RefreshShownValue();
    }

    private void OptionDropDownChanged(int selectedOption)
    {
        // The name input field is visible only while "Other" is selected.
        _otherNameInputField.gameObject.SetActive(_dropDownList.options[selectedOption].text == OTHER_OPTION);
    }

    private void SendReport()
	{
        if (string.IsNullOrEmpty(_descInputField.text))
		{
			_placeholderText.text = "Please enter a description of the hack or exploit";
			return;
		}

        _sendingOverlay.SetActive(true);
        _sendingReport = true;

        // The timeout runs alongside the send; whichever finishes first clears _sendingReport, and
        // that stops the other one from acting.
        StartCoroutine(SendingTimeout());

        StartCoroutine(SendReportAfterDelay());
	}

	private IEnumerator SendReportAfterDelay()
	{
		// The overlay doesn't show visually while the report is being assembled and sent which takes a little time
		// Waiting a couple frames ensures the overlay shows before sending
		yield return null;
		yield return null;

        // The selection is read two frames after the click, so it reflects the dropdown at send
        // time.
        string reportedUser = _dropDownList.options[_dropDownList.value].text;

        if (reportedUser == OTHER_OPTION)
        {
            // An empty custom name is not checked here and is passed through as it is.
            reportedUser = _otherNameInputField.text;
        }

		HackerReporter.HackerReportSent += OnReportSent;
        HackerReporter.SendReport(reportedUser, _descInputField.text);
	}

    private IEnumerator SendingTimeout()
    {
        yield return new WaitForSeconds(_timeout);

        // On timeout the inputs are cleared and the popup is closed without a confirmation; the
        // HackerReportSent subscription is dropped, so a late result of this report shows nothing
        // and the next send subscribes once.
        if (_sendingReport)
        {
            Debug.LogError("Error: Sending Hacker Report Timedout");
            HackerReporter.HackerReportSent -= OnReportSent;
            _otherNameInputField.text = string.Empty;
            _descInputField.text = string.Empty;
            _sendingOverlay.SetActive(false);
            _sendingReport = false;
            _popupDisplay.SetActive(false);

            yield break;
        }
    }

    private void OnReportSent()
	{
		// Unsubscribes before resetting, so a single subscription handles only one report; the
		// report's timeout stops too, so it cannot close a later report.
		HackerReporter.HackerReportSent -= OnReportSent;
		StopAllCoroutines();

        _otherNameInputField.text = string.Empty;
        _descInputField.text = string.Empty;
		_sendingOverlay.SetActive(false);
        _sendingReport = false;
        _confirmationDisplay.SetActive(true);
	}

	private void CloseConfirmationPopup()
	{
		_confirmationDisplay.SetActive(false);

		_popupDisplay.SetActive(false);
	}

	private void OnDestroy()
	{
        HackerReporter.HackerReportSent -= OnReportSent;
    }
}
