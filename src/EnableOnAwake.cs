using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enables Game Objects on script awake
/// </summary>
public class EnableOnAwake : MonoBehaviour 
{
  [SerializeField] private List<GameObject> _enableOnAwake;

  private void Awake()
  {
    // Objects activate in list order, and each one's Awake runs inside this loop.
    foreach (var gameObject in _enableOnAwake)
    {
      gameObject.SetActive(true);
    }
  }
}
