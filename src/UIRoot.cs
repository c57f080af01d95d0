/*
 * Finds or creates the UI root and lazily caches its MainCanvas and PopupCanvas children. Either
 * getter calls CacheCanvases when its cached transform is null. CacheCanvases reuses the object
 * tagged "UIRoot" or, if none exists, instantiates the Resources prefab.
 */
using UnityEngine;

public static class UIRoot
{
    /// <summary>
    /// Main UI root prefab that contains both Main and Popup canvas.
    /// </summary>
    private static ResourcesPrefab _uiRootPrefab = new ResourcesPrefab("GUI/UIRoot", addPrefixPath: true);

    private static Transform _uiRoot;
    private static Transform _mainCanvas;
    private static Transform _popupCanvas;

    public static Transform MainCanvas
    {
        get
        {
            if (_mainCanvas == null)
                CacheCanvases();

            return _mainCanvas;
        }
    }

    public static Transform PopupCanvas
    {
        get
        {
            if (_popupCanvas == null)
                CacheCanvases();

            return _popupCanvas;
        }
    }

    private static void CacheCanvases()
    {
        if (_uiRoot == null)
        {
            var uiRootGameObject = GameObject.FindGameObjectWithTag("UIRoot");
            if (uiRootGameObject == null)
            {
                _uiRoot = InstantiatedUIRoot();
            }
            else
            {
                _uiRoot = uiRootGameObject.transform;
            }
        }

        // Both canvases are looked up again together, and a destroyed Unity object compares equal
        // to null, so the next getter call repeats the lookup.
        _mainCanvas = _uiRoot.TryGetChildOf("MainCanvas");
        _popupCanvas = _uiRoot.TryGetChildOf("PopupCanvas");
    }

    private static Transform InstantiatedUIRoot()
    {
        var instantiatedUIRoot = GameObject.Instantiate(_uiRootPrefab.Prefab);
        return instantiatedUIRoot.transform;
    }
}
