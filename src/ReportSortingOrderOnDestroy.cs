using System;
using UnityEngine;

/// <summary>
/// Holds the sorting order given to a non-UI element's renderers and reports it when the element
/// is destroyed, so the order can be handed out again.
/// </summary>
public class ReportSortingOrderOnDestroy : MonoBehaviour
{
    #region events

    public event Action<int> SortingOrderAbandoned;

    #endregion events


    #region properties

    private int _sortingOrder;

    /// <summary>
    /// Setting it applies the order to every renderer on this object and its children.
    /// </summary>
    public int SortingOrder
    {
        get { return _sortingOrder; }
        set
        {
            _sortingOrder = value;
            foreach (Renderer rendererInChildren in GetComponentsInChildren<Renderer>(true))
            {
                rendererInChildren.sortingOrder = value;
            }
        }
    }

    #endregion properties


    #region UnityFunctions

    private void OnDestroy()
    {
        SortingOrderAbandoned?.Invoke(_sortingOrder);
    }

    #endregion UnityFunctions
}
