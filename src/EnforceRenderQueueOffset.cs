/*
 * Writes render queue values onto the attached renderer's shared materials at start, and again on
 * every inspector edit through OnValidate.
 */
using UnityEngine;

/// <summary>
/// Applies fixed render queue values to the materials of the attached renderer
/// </summary>
[RequireComponent(typeof(Renderer))]
public class EnforceRenderQueueOffset : MonoBehaviour
{
  [SerializeField] private int[] queues;
  [SerializeField]
  [Tooltip("Background=1000, Geometry=2000, AlphaTest=2450, Transparent=3000, Overlay=4000")]
  private int queue = 1;

  private void Start()
  {
    var targetRenderer = GetComponent<Renderer>();
    if (!targetRenderer || !targetRenderer.sharedMaterial || queues == null)
    {
      return;
    }

    targetRenderer.sharedMaterial.renderQueue = queue;

    // The loop stops at the shorter array. With queue 3000 and queues {2000}, the first material
    // ends at 2000, overriding queue. With queues empty, it keeps 3000.
    for (int index = 0; index < queues.Length && index < targetRenderer.sharedMaterials.Length; index++)
    {
      targetRenderer.sharedMaterials[index].renderQueue = queues[index];
    }
  }

  private void OnValidate()
  {
    Start();
  }
}
