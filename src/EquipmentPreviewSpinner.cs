using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Handles spinning of a generic piece of equipment.
/// </summary>
public class EquipmentPreviewSpinner : MonoBehaviour
{
    [SerializeField]
    private Transform _modelToSpin = null;
    [SerializeField]
    private float _horizontalSpinMultiplier = 1f;
    [SerializeField]
    private float _verticalSpinMultiplier = 1f;

    /// <summary>
    /// Handles spinning the transform.
    /// </summary>
    public void Drag(BaseEventData eventData)
    {
        // Expects a pointer event. delta is the pointer movement since the last drag event.
        var pointerData = eventData as PointerEventData;
        var movement = pointerData.delta;
        // Horizontal drag yaws and vertical drag pitches, both negated and scaled. For example, 10
        // px right with multiplier 1 adds -10 degrees of yaw.
        float yaw = -movement.x * _horizontalSpinMultiplier;
        float pitch = -movement.y * _verticalSpinMultiplier;

        // Here we add because we are aiming at the unpresentable "backside" of the weapon at first
        // This gives the impression of looking at the weapon wheras subtracting would be spinning
        // and seeing the weapons backside
        _modelToSpin.localEulerAngles += new Vector3(pitch, yaw, 0f);
    }
}
