/*
 * Singleton countdown label. It is hidden in Start. StartCountdown sets the unit suffix and
 * description, shows the object, stops any running countdown and starts a coroutine. That
 * coroutine rewrites the remaining time every frame and hides the object when time runs out.
 */
using TMPro;
using UnityEngine;
using System.Collections;
using Utils;

public class UICountdown : MonoBehaviourSingleton<UICountdown>
{
    [SerializeField] private TextMeshProUGUI _countdown;
    [SerializeField] private TextMeshProUGUI _description;
    [SerializeField] private string _scale = " sec";

    private void Start()
    {
        base.Awake();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Starting again while a countdown is running stops the running one first.
    /// </summary>
    public void StartCountdown(float time, string scale, string description, bool useInt = true)
    {
        _scale = scale;
        _description.text = description;
        gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(Countdown(time, useInt));
    }

    private IEnumerator Countdown(float time, bool useInt = true)
    {
        // A time of 0 shows "0" for one frame, while a negative time skips the loop and hides the
        // object at once.
        for (float elapsed = 0.0f; elapsed <= time; elapsed += Time.deltaTime)
        {
            var remaining = time - elapsed;

            // For example, 2.3 s remaining shows "3 sec" when rounded up to whole seconds, or
            // "2.30 sec" with useInt off.
            var remainingStr = useInt ? Mathf.CeilToInt(remaining).ToString() : remaining.ToString("F2");
            // Reads the suffix field each frame, so a later StartCountdown changes the suffix even
            // mid-count.
            _countdown.text = string.Format("{0}{1}", remainingStr, _scale);
            yield return null;
        }

        gameObject.SetActive(false);
    }
}
