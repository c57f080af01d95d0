using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class MouseLockToggle : Utils.MonoBehaviourSingleton<MouseLockToggle>
{
  /// <summary>
  /// True for any state other than Locked, including Confined.
  /// </summary>
  public bool MouseLockReleased => Cursor.lockState != CursorLockMode.Locked;
  
  private bool _acceptInput = true;

  /// <summary>
  /// Do general prep at awake
  /// </summary>
  protected override void Awake()
  {
    ToggledUIManager.ToggledUIShown += OnToggledUIShown;
    ToggledUIManager.ToggledUIHidden += OnToggledUIHidden;
  }

  /// <summary>
  /// Do general prep every frame
  /// </summary>
  void Update()
  {
    HandleLockStateInput();
  }

  /// <summary>
  /// Do general prep when focus is regained or lost to the game window
  /// </summary>
  /// <param name="focus">Whether the focus is being gained or lost</param>
  void OnApplicationFocus(bool focus)
  {
		// Input stays off while unfocused; on regaining focus it resumes only after the delay.
		_acceptInput = focus;
		if (!focus)
		{
			return;
		}

		// The coroutine runs up to its first yield right away, so input is off again before this
		// method returns.
		StartCoroutine(DelayInputForAMoment());

		//Only lock the cursor if our popup ui is not active
		if (MouseLockReleased && !ToggledUIManager.HasActiveUI && !UIManager.ChatOpened)
		{
			LockCursor();
		}
  }

  /// <summary>
  /// Do general prep when destroyed
  /// </summary>
  protected override void OnDestroy()
  {
    ToggledUIManager.ToggledUIShown -= OnToggledUIShown;
    ToggledUIManager.ToggledUIHidden -= OnToggledUIHidden;
  }

  /// <summary>
  /// Do general prep when a toggled ui is shown
  /// </summary>
  /// <param name="ui">The ui being shown</param>
  private void OnToggledUIShown(ToggledUI ui)
  {
    ReleaseCursor();
  }
  
  /// <summary>
  /// Do general prep when a toggled ui is hidden
  /// </summary>
  /// <param name="ui">The ui being hidden</param>
  private void OnToggledUIHidden(ToggledUI ui)
  {
    // Acts only when the last toggled UI has closed.
    if (!ToggledUIManager.HasActiveUI)
    {
      LockCursor();
    }
  }

  /// <summary>
  /// Prevent immediate mouse input when focus is regained
  /// </summary>
  /// <returns></returns>
  IEnumerator DelayInputForAMoment()
  {
    _acceptInput = false;
    yield return new WaitForSeconds(0.25f);
    _acceptInput = true;
  }

  /// <summary>
  /// Handle input that toggles the cursor lock state
  /// </summary>
  void HandleLockStateInput()
  {
    // Chat, the focus delay and an open toggled UI all leave the lock state unchanged.
    if (UIManager.ChatOpened)
    {
      return;
    }

    if (!_acceptInput)
    {
      return;
    }

    //Do not let the user unlock the cursor if the edit loadout menu is shown.
    if (ToggledUIManager.HasActiveUI)
    {
      return;
    }

    //Release mouse button pressed
    if (ObmeLorInput.GetButtonDown(ObmeLorInput.Options.ReleaseMouse))
    {
      if (MouseLockReleased)
      {
        LockCursor();
      }
      else
      {
        ReleaseCursor();
      }
    }

    // Runs after the toggle, so a non-zero movement axis in the same frame locks a just-released
    // cursor again.
    if (MouseLockReleased && InputShouldLockCursor())
    {
      LockCursor();
    }
  }

  /// <summary>
  /// Determine whether player input means cursor should be locked
  /// </summary>
  /// <returns>Whether the cursor should be locked</returns>
  bool InputShouldLockCursor()
  {
    // Fire counts only outside UI elements; any non-zero movement axis counts.
    return (ObmeLorInput.GetButtonDown(ObmeLorInput.Options.Fire) && !EventSystem.current.IsPointerOverGameObject()) ||
      (ObmeLorInput.GetAxis(ObmeLorInput.Options.Horizontal) != 0 || ObmeLorInput.GetAxis(ObmeLorInput.Options.Vertical) != 0);
  }

  /// <summary>
  /// Release the cursor
  /// </summary>
  void ReleaseCursor()
  {
    if (Cursor.lockState != CursorLockMode.None)
    {
      Cursor.lockState = CursorLockMode.None;
    }
    // Movement input stays blocked while the cursor is released.
    Snails.GameManager.AcceptMovementInput = false;
  }

  /// <summary>
  /// Lock the cursor
  /// </summary>
  void LockCursor()
  {
    Cursor.lockState = CursorLockMode.Locked;
    Snails.GameManager.AcceptMovementInput = true;
  }
}
