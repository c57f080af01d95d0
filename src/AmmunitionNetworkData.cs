/*
 * Carries a projectile's launch settings across the network by flattening them into a five-element
 * object array with ToData and rebuilding them through the array constructor.
 */
using UnityEngine;

public class AmmunitionNetworkData : NetworkData
{
    #region Member Variables
    public Vector3 startPosition;
    public float launchForce;
    public float rotationSpeed;
    public bool displayTracer;
    public float accuracy;
    #endregion

    #region Init
    public AmmunitionNetworkData(Vector3 startPosition, float launchForce, float rotationSpeed, bool displayTracer, float accuracy)
    {
        this.startPosition = startPosition;
        this.launchForce = launchForce;
        this.rotationSpeed = rotationSpeed;
        this.displayTracer = displayTracer;
        this.accuracy = accuracy;
    }

    /// <summary>
    /// Reads by position, so these indices must match ToData's order; an element boxed as another
    /// type, such as a double for launchForce, makes its cast throw InvalidCastException.
    /// </summary>
    public AmmunitionNetworkData(object[] data) : base(data)
    {
        this.startPosition = (Vector3)data[0];
        this.launchForce = (float)data[1];
        this.rotationSpeed = (float)data[2];
        this.displayTracer = (bool)data[3];
        this.accuracy = (float)data[4];
    }
    #endregion

    #region Overrides
    public override object[] ToData()
    {
        return new object[] { startPosition, launchForce, rotationSpeed, displayTracer, accuracy };
    }
    #endregion
}
