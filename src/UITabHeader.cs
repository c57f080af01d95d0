/*
 * A button that reports its click to the UITabManager found on itself or a parent, and that
 * manager decides what to show. Show and Hide turn the tab's content on or off and recolour the
 * selection bar; subclasses extend both. Start throws when no manager is found, after the click
 * listener has already been added.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UITabHeader : MonoBehaviour
{
	[SerializeField]
	protected GameObject _content;
	[SerializeField]
	protected Image _selectionBar;
	[SerializeField]
	protected string _labelText;
	[SerializeField]
	protected Button _button;
	[SerializeField]
	protected Color _selectedColor;
	[SerializeField]
	protected Color _hiddenColor;

	private UITabManager _tabManager;

	public string LabelText
	{
		get { return _labelText; }
	}

	private void Start()
	{
		_button.onClick.AddListener(TabSelected);
		_tabManager = GetComponentInParent<UITabManager>();
		if (_tabManager == null)
		{
			throw new Exception("A Tab header must be nested under a Tab Manager.");
		}
	}

	private void TabSelected()
	{
		_tabManager.TabSelected(this);
	}

	public virtual void Show()
	{
		_content.SetActive(true);
		_selectionBar.color = _selectedColor;
	}

	public virtual void Hide()
	{
		_content.SetActive(false);
		_selectionBar.color = _hiddenColor;
	}
}
