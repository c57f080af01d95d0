/*
 * Screen-space label, optionally with an icon, placed at a start position. When set to float, it
 * rises each frame at _floatUpSpeed for _lifeTime seconds and then destroys its own game object.
 * Subclasses can change the motion and placement through the two virtual methods.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class FloatingText : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _textMesh = null;

    [SerializeField]
    private Image _icon = null;

    [SerializeField]
    protected RectTransform _rect = null;

    [SerializeField]
    protected float _floatUpSpeed = 1f;

    [SerializeField]
    private float _lifeTime = 1f;

    [SerializeField]
    private Color _defaultColor = Color.black;

    protected Vector3 _position;

    private void Start()
    {
        // Replaces any Inspector value with this object's RectTransform, which RequireComponent
        // keeps present.
        _rect = GetComponent<RectTransform>();
    }

    public void SetText(Vector3 startPosition, string text, bool floatsUp = true)
    {
        SetText(startPosition, text, _defaultColor, floatsUp);
    }

    public void SetText(Vector3 startPosition, string text, Color textColor, bool floatsUp = true)
    {
        _position = startPosition;
        PositionOnScreen();

        _textMesh.color = textColor;
        _textMesh.text = text;
        // Every text-only call hides the icon, and the icon overloads show it again afterwards.
        _icon.gameObject.SetActive(false);

        // Without floating, the label never destroys itself, so whoever created it must remove it.
        if (floatsUp)
        {
            StartCoroutine(FloatUpCoroutine());
        }   
    }

    public void SetText(Vector3 startPosition, string text, Sprite icon, bool floatsUp = true)
    {
        SetText(startPosition, text, _defaultColor, icon, floatsUp);
    }

    public void SetText(Vector3 startPosition, string text, Color textColor, Sprite icon, bool floatsUp = true)
    {
        SetText(startPosition, text, textColor, floatsUp);

        _icon.sprite = icon;
        _icon.gameObject.SetActive(true);
    }

    private IEnumerator FloatUpCoroutine()
    {
        // Time is summed from frame deltas, so with _lifeTime 1 the label lives about one second
        // at any frame rate.
        for (float t = 0f; t < _lifeTime; t += Time.deltaTime)
        {
            UpdatePosition();
            PositionOnScreen();
            yield return null;
        }

        Destroy(gameObject);
    }

    protected virtual void UpdatePosition()
    {
        // At speed 1 the position rises one unit per second, and PositionOnScreen then applies it
        // to _rect.position.
        _position += Vector3.up * _floatUpSpeed * Time.deltaTime;
    }

    protected virtual void PositionOnScreen()
    {
        _rect.position = _position;
    }
}
