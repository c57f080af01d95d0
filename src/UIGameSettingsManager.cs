/*
 * Runs the settings menu: each child setting controller tracks its own dirty state, and this
 * manager saves, reverts or resets them as a group. Close and CanClose refuse while any setting is
 * dirty, and Close shows an apply confirmation popup instead. Save or ResetToSaved then clears
 * that popup and hides the menu. On scene loads, the leave-match button shows only while a game
 * mode is running.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Utils;
using Snails;

public class UIGameSettingsManager : MonoBehaviourSingleton<UIGameSettingsManager>, IToggleVerifiable
{
	[SerializeField]
	private Button[] _closeButtons;
	
	[SerializeField]
	private UIGameSettingController[] _gameSettings;

	[SerializeField]
	private GameObject _leaveMatchButton;

	[SerializeField]
	private ToggledUI _toggledUI;

	[SerializeField]
	private GameObject _applyConfirmationPopup;

	/// <summary>
	/// True if at least one setting is dirty; false when the array is empty.
	/// </summary>
	private bool _isAnyDirty
	{
		get
		{
			return _gameSettings.Any(gameSetting => gameSetting.IsDirty);
		}
	}


	private void Start()
	{
		foreach(Button closeButton in _closeButtons)
		{
			closeButton.onClick.AddListener(Close);
		}

		foreach (UIGameSettingController gameSetting in _gameSettings)
		{
			gameSetting.Init();
		}

		SceneManager.sceneLoaded += OnSceneLoad;
		_applyConfirmationPopup.SetActive(false);
	}


	/// <summary>
	/// Unity calls Reset in the editor when the component is added or reset, which fills the array
	/// from the child controllers.
	/// </summary>
	private void Reset()
	{
		_gameSettings = GetComponentsInChildren<UIGameSettingController>();
	}


	private void OnSceneLoad(Scene scene, LoadSceneMode mode)
	{
		// Leaves the leave-match button unchanged while the KillSwitch scene is active.
		if(SceneManager.GetActiveScene().name == GameScene.KillSwitch.ToString())
		{
			return;
		}

		bool inGameMode = GameManager.IsInstantiated && GameManager.Instance.HasGameMode;
		_leaveMatchButton.SetActive(inGameMode);
	}


	public void Save()
	{
		foreach(UIGameSettingController gameSetting in _gameSettings)
		{
			if (gameSetting.IsDirty)
			{
				gameSetting.SaveValue();
			}
		}

		// Hides the menu only when the save came through the confirmation popup; saving from the
		// menu itself leaves the menu open.
		if(_applyConfirmationPopup.activeInHierarchy)
		{
			_toggledUI.Hide();
		}

		_applyConfirmationPopup.SetActive(false);
	}

	public void ResetToDefault()
	{
		foreach(UIGameSettingController gameSetting in _gameSettings)
		{
			gameSetting.SetDefaultValue();
		}
	}

	public void ResetToSaved()
	{
		foreach (UIGameSettingController gameSetting in _gameSettings)
		{
			gameSetting.SetValueFromSave();
			// Clears dirty explicitly after restoring the saved values, so Close and CanClose pass
			// afterwards.
			gameSetting.IsDirty = false;
		}

		if (_applyConfirmationPopup.activeInHierarchy)
		{
			_toggledUI.Hide();
		}

		_applyConfirmationPopup.SetActive(false);
	}

	public void LeaveGame()
	{
		// The overlay is shown before leaving matchmaking so it covers the scene change; it hides
		// itself half a second after the next scene loads.
		LoadingOverlayManager.ShowForSceneLoad();
		
		MatchMakingManager.QuitMatchMaking();

		_toggledUI.Hide();
	}

	public void QuitGame()
	{
		Application.Quit();
	}

	public void Open()
	{
		_toggledUI.Show(false);
	}

	public void Close()
	{
		if (_isAnyDirty)
		{
			NotifyCantClose();
		}
		else
		{
			_toggledUI.Hide();
		}
	}

	public bool CanOpen()
	{
		return true;
	}

	public bool CanClose()
	{
		return !_isAnyDirty;
	}

	public void NotifyCantOpen()
	{
	}

	public void NotifyCantClose()
	{
		_applyConfirmationPopup.SetActive(true);
	}
}
