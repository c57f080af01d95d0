/*
 * Frees the cursor on wake, then removes only this component.
 */
using UnityEngine;

public class UnlockCursorOnAwake : MonoBehaviour
{
	private void Awake()
	{
		Cursor.lockState = CursorLockMode.None;
		Destroy(this);
	}
}
