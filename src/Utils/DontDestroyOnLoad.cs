using UnityEngine;

namespace Utils
{
  /// <summary>
  /// Don't destroy on load attached to arbitrary game objects
  /// </summary>
  public class DontDestroyOnLoad : MonoBehaviour
  {
    private void Awake()
    {
      // The object survives scene loads; Unity applies this to root objects only.
      DontDestroyOnLoad(this.gameObject);
    }
  }
}
