using UnityEngine;

/// <summary>
/// The flung weapon leaves pointing the way the weapon was aimed when the snail died.
/// </summary>
public class FlingableWeapon : Flingable
{
	public void Fling(WeaponAimManager aim, Vector3 direction, float force)
	{
		if (aim != null)
		{
			transform.rotation = aim.transform.rotation;
		}

		Fling(direction, force);
	}
}
