/*
 * Opens the serialized _url through Application.OpenURL when clicked.
 */
using UnityEngine;

public class OpenURLButton : ButtonClickHandler
{
    [SerializeField] private string _url = default;

    protected override void OnClick()
    {
        Application.OpenURL(_url);
    }
}
