using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Canvas references are resolved lazily on first use and are cached again whenever either canvas
/// becomes null, for example after it is destroyed.
/// </summary>
public static class UIElementSpawner
{
    /// <summary>
    /// Sorting orders handed out to non-UI elements, kept in ascending order. Top orders are
    /// appended after Last and bottom orders are prepended before First. Starting empty, top gives
    /// 0, then top gives 1, then bottom gives -1.
    /// </summary>
    private static LinkedList<int> _usedNonUiSortingOrders = new LinkedList<int>();

    private static GameObject _uiRootPrefab;
    private static Transform _mainCanvas;
    private static Transform _popupCanvas;

    private static Dictionary<UICanvasType, Transform> _canvasesByType;
    /// <summary>
    /// Unity's overloaded null check treats a destroyed canvas as missing, which triggers a
    /// re-cache.
    /// </summary>
    private static bool _hasReferencesToCanvases => _mainCanvas != null && _popupCanvas != null;

    private static Dictionary<UICanvasType, Enums.SortingLayers> _nonUiSortingLayersByCanvasType = new Dictionary<UICanvasType, Enums.SortingLayers>()
    {
        {UICanvasType.Main, Enums.SortingLayers.MainNonUI},
        {UICanvasType.Popup, Enums.SortingLayers.PopupNonUI}
    };

    #region Public Methods

    /// <summary>
    /// Creates a new UI element in front of all other elements on a specified UICanvas.
    /// If no existing elements are on scene, it behaves as <see cref="CreateElementRenderedOnBottom"/>.
    /// </summary>
    /// <param name="element">Prefab of the element you want to instantiate.</param>
    /// <param name="canvas">Determines on which UI canvas element should be instantiated.</param>
    /// <param name="parentName">Determines name of the parent in which element should be instantiated.
    /// If Null or Empty id defaults to canvas passed in first parameter.</param>
    /// <returns>An instantiated GameObject.</returns>
    public static GameObject CreateElementRenderedOnTop(GameObject element, UICanvasType canvas, string parentName = "")
    {
        UpdateReferencesToCanvases();

        // The count is taken before instantiating, so it equals the last index once the new
        // element is parented.
        var siblingCount = string.IsNullOrEmpty(parentName) 
            ? _canvasesByType[canvas].childCount 
            : ParentOfElement(canvas, parentName).childCount;

        return CreateElementAtSiblingIndex(element, canvas, siblingCount, parentName);
    }


    /// <summary>
    /// Creates a new UI element behind all other elements on a specified UICanvas. 
    /// </summary>
    /// <inheritdoc cref="CreateElementRenderedOnTop"/>
    public static GameObject CreateElementRenderedOnBottom(GameObject element, UICanvasType canvas, string parentName = "")
    {
        UpdateReferencesToCanvases();

        return CreateElementAtSiblingIndex(element, canvas, 0, parentName);
    }

    /// <summary>
    /// Creates a new UI element above an element given in 2nd parameter.<br/> 
    /// If element doesn't exists it behaves as <see cref="CreateElementRenderedOnTop"/>
    /// </summary>
    /// <param name="siblingName">Name of the element under which 
    /// the instantiated element should be.</param>
    /// <inheritdoc cref="CreateElementRenderedOnTop"/> 
    public static GameObject CreateElementRenderedAboveSibling(GameObject element, UICanvasType canvas, string siblingName,
        string parentName = "")
    {
        UpdateReferencesToCanvases();

        // Adding one places the element just after the sibling. A missing sibling yields
        // childCount - 1 + 1, which is the top position.
        var index = IndexOfSibling(canvas, siblingName, parentName) + 1;

        return CreateElementAtSiblingIndex(element, canvas, index, parentName);
    }

    /// <summary>
    /// Creates a new UI element below an element given in 2nd parameter.
    /// </summary>
    /// <inheritdoc cref="CreateElementRenderedAboveSibling"/> 
    public static GameObject CreateElementRenderedBelowSibling(GameObject element, UICanvasType canvas, string siblingName, string parentName = "")
    {
        UpdateReferencesToCanvases();

        // Taking the sibling's own index places the element just before it, so the sibling moves
        // up one slot and sits directly above the new element.
        var index = IndexOfSibling(canvas, siblingName, parentName);

        return CreateElementAtSiblingIndex(element, canvas, index, parentName);
    }

    private static int IndexOfSibling(UICanvasType canvas, string siblingName, string parentName)
    {
        var parent = string.IsNullOrEmpty(parentName) ? _canvasesByType[canvas] : _canvasesByType[canvas].FindChildRecursively(parentName);

        //Parent wasn't found therefore returning first position
        if (parent == null) return 0;

        var sibling = parent.TryGetChildOf(siblingName);

        //If sibling wasn't found we are trying to insert it before item that is last - 1, therefore last.
        return sibling == null ? parent.childCount - 1 : sibling.GetSiblingIndex();
    }

    private static GameObject CreateElementAtSiblingIndex(GameObject element, UICanvasType canvas, int index, string parentName)
    {
        var instantiatedElement = Object.Instantiate(element);
        instantiatedElement.name = element.name;

        var parent = ParentOfElement(canvas, parentName);
        instantiatedElement.transform.SetParent(parent);
        // childCount already includes the new element here, so childCount - 1 is the last valid
        // slot. Out-of-range indices are clamped into 0..childCount-1.
        instantiatedElement.transform.SetSiblingIndex(Mathf.Clamp(index, 0, parent.childCount - 1));

        instantiatedElement.transform.ResetUITransformLocally();

        return instantiatedElement;
    }



    private static Transform ParentOfElement(UICanvasType canvas, string parentName = "")
    {
        var parent = string.IsNullOrEmpty(parentName) ? _canvasesByType[canvas] : _canvasesByType[canvas].FindChildRecursively(parentName);

        //If parent wasn't found, we are placing element directly under canvas (due to UI camera setup canvas hierarchy is not visual)
        if (parent == null)
            parent = _canvasesByType[canvas];

        return parent;
    }

    #endregion

    #region Private Methods
    private static void UpdateReferencesToCanvases()
    {
        if (!_hasReferencesToCanvases)
            CacheReferencesToCanvases();
    }

    private static void CacheReferencesToCanvases()
    {
        _mainCanvas = UIRoot.MainCanvas;
        _popupCanvas = UIRoot.PopupCanvas;

        // The dictionary is rebuilt on every cache so it never keeps a stale canvas.
        _canvasesByType = new Dictionary<UICanvasType, Transform>();
        _canvasesByType.Add(UICanvasType.Main, _mainCanvas);
        _canvasesByType.Add(UICanvasType.Popup, _popupCanvas);
    }
    #endregion

    #region Non UI Elements Handling

    public static void CreateNonUIElementRenderedOnTop(GameObject element, UICanvasType canvas, string parentName = "")
    {
        // Each new top order is one past the current highest. An empty list starts at 0.
        var siblingOrder = _usedNonUiSortingOrders.Count > 0 ? _usedNonUiSortingOrders.Last.Value + 1 : 0;
        _usedNonUiSortingOrders.AddLast(siblingOrder);

        CreateNonUIElementWithSortingOrder(element, canvas, parentName, siblingOrder);
    }

    public static void CreateNonUIElementRenderedOnBottom(GameObject element, UICanvasType canvas, string parentName = "")
    {
        var siblingOrder = _usedNonUiSortingOrders.Count > 0 ? _usedNonUiSortingOrders.First.Value - 1 : 0;
        _usedNonUiSortingOrders.AddFirst(siblingOrder);

        CreateNonUIElementWithSortingOrder(element, canvas, parentName, siblingOrder);
    }

    private static void CreateNonUIElementWithSortingOrder(GameObject element, UICanvasType canvas, string parentName, int sortingOrder)
    {
        UpdateReferencesToCanvases();

        // Non-UI elements are always placed at sibling index 0. Their stacking is tracked through
        // the sorting order stored on ReportSortingOrderOnDestroy, not through the hierarchy.
        var obj = CreateElementAtSiblingIndex(element, canvas, 0, parentName);
        // The prefab must contain a Renderer. The sorting layer name is taken from the enum
        // member's name.
        obj.GetComponentInChildren<Renderer>().sortingLayerName = _nonUiSortingLayersByCanvasType[canvas].ToString();

        var reportComponent = obj.AddComponent<ReportSortingOrderOnDestroy>();
        reportComponent.SortingOrder = sortingOrder;
        // When the order is abandoned it is removed from the list, so First and Last reflect only
        // live elements. Remove drops the first matching value.
        reportComponent.SortingOrderAbandoned += RemoveSortingOrderFromList;
    }

    private static void RemoveSortingOrderFromList(int sortingOrder)
    {
        _usedNonUiSortingOrders.Remove(sortingOrder);
    }

    #endregion
}
