/*
 * While this object is enabled, it opens the shared Rewired control mapper and hides the
 * restore-defaults button, and it reverses both when disabled.
 */
using Rewired.UI.ControlMapper;
using Snails;
using UnityEngine;
using Utils;

public class InputMapperController : MonoBehaviour
{
    [SerializeField] private GameObject _restoreDefaultsButton = default;

    private void OnEnable()
    {
        _restoreDefaultsButton.SetActive(false);

        GameManager.Instance.ControlMapper.Open();
    }

    private void OnDisable()
    {
        _restoreDefaultsButton.SetActive(true);

        if (GameManager.IsInstantiated)
        {
            GameManager.Instance.ControlMapper.Close(true);
        }
    }
}
