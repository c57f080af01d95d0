using UnityEngine;

public class SnailProgressIndicator : LoadingProgressBar
{
    [SerializeField] private RectTransform _left;
    [SerializeField] private RectTransform _right;
    [SerializeField] private RectTransform _indicator;

    protected override void Update()
    {
        base.Update();
        // Places the indicator on the straight line between the two anchors by fill amount; for
        // example, 0.5 puts it midway.
        _indicator.anchoredPosition = Vector3.Lerp(_left.anchoredPosition, _right.anchoredPosition, _progressBar.fillAmount);
    }
}
