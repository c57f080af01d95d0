using UnityEngine;

/// <summary>
/// Disables a game object based on the runtime platform
/// </summary>
public class DisableForPlatform : MonoBehaviour
{
  [SerializeField] private RuntimePlatform _platform;
  [SerializeField] private GameObject _gameObject;
    
  private void Awake()
  {
    // Exact match only; on every other platform the target stays active.
    if (Application.platform == _platform)
    {
      _gameObject.SetActive(false);
    }
  }
}
