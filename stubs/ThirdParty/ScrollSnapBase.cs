// Replacement for Unity UI Extensions' ScrollSnapBase: the paging base of the game's VerticalScrollSnap (pages stacked up the content, snapping to a chosen page).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Pages are the children of the scroll rect's content, stacked upwards one page size apart; page i is shown
/// when the content sits i page sizes below where it was when page 0 was shown. The derived class lays the
/// pages out and moves the content; this base tracks pages, raises the page-changed event, and plays the part
/// of Unity's ScrollRect by moving the content when the normalized scroll position is set. Vertical only.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public abstract class ScrollSnapBase : MonoBehaviour, IBeginDragHandler, IDragHandler
{
    [Serializable]
    public class SelectionPageChangedEvent : UnityEvent<int> { }

    #region settings
    public int StartingScreen = 0;
    public float PageStep = 1;
    public RectTransform MaskArea;
    public float transitionSpeed = 7.5f;
    public bool UseFastSwipe = false;
    public int FastSwipeThreshold = 100;
    public int SwipeVelocityThreshold = 200;
    public SelectionPageChangedEvent OnSelectionPageChangedEvent = new SelectionPageChangedEvent();
    #endregion

    #region state used by the derived class
    protected bool _isVertical;
    protected Vector2 _childAnchorPoint;
    protected int _currentPage;
    protected bool _lerp;
    protected ScrollRect _scroll_rect;
    protected bool _settled;
    protected bool _pointerDown;
    protected RectTransform _screensContainer;
    protected Vector3 _lerp_target;
    protected int _screens;
    protected float _childSize;
    protected float _scrollStartPosition;
    protected Vector3 _startPosition;
    #endregion

    private GameObject[] _childObjects = new GameObject[0];
    // The content's y while page 0 is shown.
    private float _pageZeroY;

    /// <summary>The pages, in order (the content's children).</summary>
    public GameObject[] ChildObjects
    {
        get { return _childObjects; }
    }

    /// <summary>
    /// The page shown. Setting it to another valid page walks there one page at a time, as the list scrolls past
    /// each page, and raises OnSelectionPageChangedEvent for each.
    /// </summary>
    public int CurrentPage
    {
        get { return _currentPage; }
        protected set
        {
            int count = _childObjects.Length;
            if (value == _currentPage || value < 0 || value >= count) return;
            if (_currentPage < 0 || _currentPage >= count)
            {
                _currentPage = value;
                if (MaskArea) UpdateVisible();
                OnSelectionPageChangedEvent.Invoke(_currentPage);
                return;
            }
            int step = value > _currentPage ? 1 : -1;
            while (_currentPage != value)
            {
                _currentPage += step;
                if (MaskArea) UpdateVisible();
                OnSelectionPageChangedEvent.Invoke(_currentPage);
            }
        }
    }

    private void Awake()
    {
        _scroll_rect = GetComponent<ScrollRect>();
        if (_scroll_rect == null) _scroll_rect = gameObject.AddComponent<ScrollRect>();
        if (_scroll_rect.content == null)
        {
            var content = new GameObject("Content", typeof(RectTransform));
            content.transform.SetParent(transform, false);
            _scroll_rect.content = (RectTransform)content.transform;
        }
        _screensContainer = _scroll_rect.content;
        // Bottom pivot: resizing the content upwards (offsetMax) leaves its position alone.
        _screensContainer.pivot = new Vector2(_screensContainer.pivot.x, 0f);
        _pageZeroY = _screensContainer.localPosition.y;
        _scroll_rect.onValueChanged.AddListener(OnScrollPositionSet);
        InitialiseChildObjectsFromScene();
    }

    /// <summary>As Unity's ScrollRect does: normalized 0 shows the first page, 1 the last.</summary>
    private void OnScrollPositionSet(Vector2 normalized)
    {
        float p = normalized.y;
        if (float.IsNaN(p) || _screensContainer == null) return;
        var pos = _screensContainer.localPosition;
        pos.y = _pageZeroY - p * Mathf.Max(0, _screens - 1) * _childSize;
        _screensContainer.localPosition = pos;
    }

    private Vector3 PagePosition(int page)
    {
        var pos = _screensContainer.localPosition;
        pos.y = _pageZeroY - page * _childSize;
        return pos;
    }

    /// <summary>Reads the pages from the content's children.</summary>
    protected void InitialiseChildObjectsFromScene()
    {
        int count = _screensContainer.childCount;
        _childObjects = new GameObject[count];
        for (int i = 0; i < count; i++)
            _childObjects[i] = _screensContainer.GetChild(i).gameObject;
    }

    /// <summary>The page nearest to a content position.</summary>
    protected int GetPageforPosition(Vector3 pos)
    {
        if (_childSize <= 0 || _screens <= 0) return 0;
        return Mathf.Clamp(Mathf.RoundToInt((_pageZeroY - pos.y) / _childSize), 0, _screens - 1);
    }

    protected bool IsRectSettledOnaPage(Vector3 pos)
    {
        return Mathf.Abs(PagePosition(GetPageforPosition(pos)).y - pos.y) < 0.5f;
    }

    /// <summary>Starts the move to the page nearest to where the content is.</summary>
    protected void ScrollToClosestElement()
    {
        _lerp_target = PagePosition(GetPageforPosition(_screensContainer.localPosition));
        _lerp = true;
        _scroll_rect.velocity = Vector2.zero;
    }

    protected void EndScreenChange()
    {
        _settled = true;
    }

    /// <summary>Only the pages within the mask's reach of the current page stay active.</summary>
    protected void UpdateVisible()
    {
        if (!MaskArea || _childObjects.Length == 0) return;
        int reach = _childSize > 0 ? Mathf.Max(1, Mathf.CeilToInt(MaskArea.rect.height / _childSize)) : _childObjects.Length;
        for (int i = 0; i < _childObjects.Length; i++)
        {
            bool show = Math.Abs(i - _currentPage) <= reach;
            if (_childObjects[i] != null && _childObjects[i].activeSelf != show) _childObjects[i].SetActive(show);
        }
    }

    /// <summary>Moves (over the next frames) to the page with this index.</summary>
    public void GoToScreen(int screenIndex)
    {
        if (screenIndex < 0 || screenIndex >= _childObjects.Length) return;
        _lerp_target = PagePosition(screenIndex);
        _lerp = true;
        _settled = false;
        _scroll_rect.velocity = Vector2.zero;
    }

    public void NextScreen()
    {
        GoToScreen(_currentPage + 1);
    }

    public void PreviousScreen()
    {
        GoToScreen(_currentPage - 1);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        _pointerDown = true;
        _settled = false;
        _lerp = false;
        _startPosition = _screensContainer.localPosition;
    }

    public void OnDrag(PointerEventData eventData)
    {
        _lerp = false;
    }
}
