using UnityEngine;

/// <summary>
/// Disables a Game Object on script start
/// </summary>
public class DisableOnStart : MonoBehaviour 
{
  private void Start()
  {
    // Start runs after Awake, so this object's own Awake has already run once.
    gameObject.SetActive(false);
  }
}
