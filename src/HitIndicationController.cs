/*
 * Returns its GameObject to SmartPool after _lifeTime seconds and restarts that timer each time
 * the pooled object is enabled; it also exposes its RectTransform.
 */
using UnityEngine;
using System.Collections;

public class HitIndicationController : MonoBehaviour
{
    [SerializeField] private float _lifeTime;
    [SerializeField] private RectTransform _rect;

    public RectTransform Rect => _rect;

    private void OnEnable()
    {
        StartCoroutine(RemoveAtEndOfLife());
    }

    IEnumerator RemoveAtEndOfLife()
    {
        yield return new WaitForSeconds(_lifeTime);
        SmartPool.Despawn(gameObject);
    }
}
