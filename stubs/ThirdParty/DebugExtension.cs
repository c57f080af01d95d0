// Replacement for the DebugExtension debug-drawing helper: the headless engine draws nothing, so these are no-ops.
using UnityEngine;

public static class DebugExtension
{
    /// <summary>Debug wire sphere; nothing is rendered headless.</summary>
    public static void DebugWireSphere(Vector3 position, Color color, float radius, float duration, bool depthTest) { }
}
