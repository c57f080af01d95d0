/*
 * Also recolours the label text with the same selected or hidden colour used for the bar.
 */
using TMPro;
using UnityEngine;

public class UITextTabHeader : UITabHeader
{
	[SerializeField]
	protected TextMeshProUGUI _text;

	public override void Show()
	{
		base.Show();
		_text.color = _selectedColor;
	}

	public override void Hide()
	{
		base.Hide();
		_text.color = _hiddenColor;
	}
}
