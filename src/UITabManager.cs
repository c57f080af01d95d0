using UnityEngine;

/// <summary>
/// Parent of a set of UITabHeaders: shows the selected header's tab and hides the others. The
/// first header is selected at start.
/// </summary>
public class UITabManager : MonoBehaviour
{
    private UITabHeader[] _headers;

    #region UnityFunctions

    private void Start()
    {
        if (Headers.Length > 0)
        {
            TabSelected(Headers[0]);
        }
    }

    #endregion UnityFunctions


    #region PublicFunctions

    public void TabSelected(UITabHeader header)
    {
        foreach (UITabHeader other in Headers)
        {
            if (other != header)
            {
                other.Hide();
            }
        }

        header.Show();
    }

    #endregion PublicFunctions


    #region PrivateFunctions

    /// <summary>
    /// Collected once, inactive headers included, in hierarchy order.
    /// </summary>
    private UITabHeader[] Headers
    {
        get
        {
            if (_headers == null)
            {
                _headers = GetComponentsInChildren<UITabHeader>(true);
            }

            return _headers;
        }
    }

    #endregion PrivateFunctions
}
