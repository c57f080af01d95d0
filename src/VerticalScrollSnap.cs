using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

[RequireComponent(typeof(ScrollRect))]
[AddComponentMenu("Layout/Extensions/Vertical Scroll Snap")]
public class VerticalScrollSnap : ScrollSnapBase, IEndDragHandler
{
	void Start()
	{

		_isVertical = true;
		// Children are anchored bottom-centre. Because the anchor is now non-zero,
		// OnRectTransformDimensionsChange can tell that Start has run.
		_childAnchorPoint = new Vector2(0.5f,0);
		_currentPage = StartingScreen;
		UpdateLayout();
	}

	void Update()
	{
		// When the rect is idle and not lerping, it snaps to the nearest page unless it is already
		// settled or being dragged. The return skips page tracking.
		if (!_lerp && _scroll_rect.velocity == Vector2.zero)
		{
			if (!_settled && !_pointerDown && !IsRectSettledOnaPage(_screensContainer.localPosition))
			{
				ScrollToClosestElement();
			}
			
			return;
		}

		if (_lerp)
		{
			_screensContainer.localPosition = Vector3.Lerp(_screensContainer.localPosition, _lerp_target, transitionSpeed * Time.deltaTime);
			// A Lerp approach never quite reaches its target. The 0.1-unit cutoff ends the
			// transition so that EndScreenChange fires.
			if (Vector3.Distance(_screensContainer.localPosition, _lerp_target) < 0.1f)
			{
				_lerp = false;
				EndScreenChange();
			}
		}

		// set current page
		CurrentPage = GetPageforPosition(_screensContainer.localPosition);
		if (!_pointerDown)
		{
			// While coasting after release, the rect snaps once the speed drops below
			// SwipeVelocityThreshold in either direction. Exactly zero velocity is handled by the
			// idle branch above.
			if (_scroll_rect.velocity.y > .01 || _scroll_rect.velocity.y < -.01)
			{
				if (IsRectMovingSlowerThanThreshold(0))
				{
					ScrollToClosestElement();
				}
			}
		}
	}


	private bool IsRectMovingSlowerThanThreshold(float startingSpeed)
	{
		return (_scroll_rect.velocity.y > startingSpeed && _scroll_rect.velocity.y < SwipeVelocityThreshold) ||
			   (_scroll_rect.velocity.y < startingSpeed && _scroll_rect.velocity.y > -SwipeVelocityThreshold);
	}

    public void DistributePages()
	{

		_screens = _screensContainer.childCount;
		_scroll_rect.verticalNormalizedPosition = 0;
		float offset = 0;
		float containerDimension = 0;

        //Retrieve magic targetRectTransform
		var targetRectTransform = gameObject.GetComponent<RectTransform>();
        var targetRect = targetRectTransform.rect;

		float pageLocation = 0;
		// Page spacing is the rect height times PageStep, with PageStep 0 meaning 3. The int cast
		// truncates the height before multiplying, so a height of 400.7 with PageStep 0 gives
		// 1200.
		float width = _childSize = (int) targetRect.height * (PageStep == 0 ? 3 : PageStep);
		for (int i = 0; i < _screensContainer.transform.childCount; i++)
		{
			
			RectTransform rectTransform = _screensContainer.transform.GetChild(i).gameObject.GetComponent<RectTransform>();
			pageLocation = offset + i * width;
            //Set scroll rect to size
		    rectTransform.sizeDelta = new Vector2(targetRect.width, targetRect.height);
			rectTransform.anchoredPosition = new Vector2(0, pageLocation);
            //Set up recttransform anchoring
            rectTransform.pivot = rectTransform.anchorMin = rectTransform.anchorMax = _childAnchorPoint;
		}


		// Since offset is 0, the container extends to the last page's position, which is (pages -
		// 1) × spacing. With no pages this is 0.
		containerDimension = pageLocation + offset * -1;
		_screensContainer.GetComponent<RectTransform>().offsetMax = new Vector2(0, containerDimension);
	}

    /// <summary>
    /// sets the scroll positon to zero for the first page
    /// </summary>
    /// <param name="GO"></param>
    public void AddChild(GameObject GO)
    {
		AddChild(GO, false);
	}
	/// <summary>
	/// sets the scroll positon to zero for the first page
	/// </summary>
	/// <param name="GO"></param>
	public void AddChild(GameObject GO, bool WorldPositionStays)
	{
		_scroll_rect.verticalNormalizedPosition = 0;
		GO.transform.SetParent(_screensContainer, WorldPositionStays);
		InitialiseChildObjectsFromScene();
		DistributePages();
		if (MaskArea)
			UpdateVisible();
		SetScrollContainerPosition();
	}
	/// <summary>
	/// removes the childondex without changing the current scroll pos (can throw it out of bounds so beware)
	/// </summary>
	/// <param name="index"></param>
	/// <param name="ChildRemoved"></param>
	public void RemoveChild(int index, out GameObject ChildRemoved)
	{
		ChildRemoved = null;
		if (index < 0 || index >= _screensContainer.childCount)
		{
			return;
		}
		// The scroll position is reset before detaching so the layout is recomputed from the first
		// page.
		_scroll_rect.verticalNormalizedPosition = 0;
		Transform child = _screensContainer.transform.GetChild(index);
		child.SetParent(null);
		ChildRemoved = child.gameObject;
		InitialiseChildObjectsFromScene();
		DistributePages();
		if (MaskArea)
			UpdateVisible();
		// do this to calculate the correct new current scroll position after removal
		if (_currentPage > _screens - 1)
		{
			CurrentPage = _screens - 1;
		}
		SetScrollContainerPosition();
	}
	/// <summary>
	/// removes all the children and gives you an array of them to use as you will
	/// </summary>
	/// <param name="ChildrenRemoved"></param>
	public void RemoveAllChildren(out GameObject[] ChildrenRemoved)
	{
		int ChildCount = _screensContainer.childCount;
		ChildrenRemoved = new GameObject[ChildCount];
		// The loop iterates backwards so the remaining indices stay valid while children are
		// detached.
		for (int i = ChildCount - 1; i >= 0; i--)
		{
			ChildrenRemoved[i] = _screensContainer.GetChild(i).gameObject;
			ChildrenRemoved[i].transform.SetParent(null);
		}
		_scroll_rect.verticalNormalizedPosition = 0;
		CurrentPage = 0;
		InitialiseChildObjectsFromScene();
		DistributePages();
		if (MaskArea)
			UpdateVisible();
	}


    /// <summary>
    /// We want to keep the current y pos when adding or removing screens
    /// </summary>
    private void SetScrollContainerPosition()
	{
		_scrollStartPosition = _screensContainer.localPosition.y;
		// The normalized position is the page divided by (pages - 1), or 0 for a single page. For
		// example, page 2 of 5 gives 0.5.
		_scroll_rect.verticalNormalizedPosition = _screens > 1 ? (float)_currentPage / (float)(_screens - 1) : 0;
	}

	/// <summary>
	/// Update the scroll position when changing pages
	/// </summary>
	public void UpdateLayout()
	{
		_lerp = false;
		DistributePages();

		if (MaskArea)
			UpdateVisible();
		
		SetScrollContainerPosition();
	}

	void OnRectTransformDimensionsChange()
	{
		// This check is because Unity calls rect transform dimension changes when
		// the scrollbar changes as well. 
		if (_childAnchorPoint != Vector2.zero)
		{
			UpdateLayout();
		}
	}

	// need to check for clicking on the scrollbar
	public void OnEndDrag(PointerEventData eventData)
	{
		_pointerDown = false;
		if (_scroll_rect.vertical && UseFastSwipe)
		{

			// A fast swipe is recognised only when |velocity.y| exceeds FastSwipeThreshold.
			// Otherwise the rect snaps to the closest page.
			if ((_scroll_rect.velocity.y > 0 && _scroll_rect.velocity.y > FastSwipeThreshold) ||
			    (_scroll_rect.velocity.y < 0 && _scroll_rect.velocity.y < -FastSwipeThreshold))
			{
				// Velocity is zeroed so inertia does not compete with the page change.
				_scroll_rect.velocity = Vector3.zero;
				// The direction comes from the displacement since the drag started, not from the
				// sign of the velocity. A drop in y moves to the next screen.
				if (_startPosition.y - _screensContainer.localPosition.y > 0)
				{
					NextScreen();
				}
				else
				{
					PreviousScreen();
				}

			}
			else
			{
				ScrollToClosestElement();
			}


		}
		
	}

}
