/*
 * Holds a networked projectile's two required parts: the effect component handles hits, and the
 * propulsion component handles motion and tracers. When Photon instantiates the projectile, the
 * instantiation data is parsed and the effect is initialised with the accuracy. Propulsion is then
 * initialised, a launch particle effect is queued, and the projectile is launched before its
 * rotation speed is set. Assigning Profile pushes the weapon profile into both components.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AmmunitionEffect))]
[RequireComponent(typeof(AmmunitionPropulsion))]
public class Ammunition : Photon.PunBehaviour
{
	
	[SerializeField]
	private AmmunitionPropulsion _propulsion;

	public AmmunitionPropulsion Propulsion { get { return _propulsion; } }

	[SerializeField]
	private AmmunitionEffect _effect;

	public AmmunitionEffect Effect { get { return _effect; } }

	[SerializeField]
	private string _launchEffectPoolName;

	private WeaponProfile _profile;

	public WeaponProfile Profile
	{
		set
		{
			_profile = value;
			_effect.SetProfile(_profile);
			_propulsion.SetProfile(_profile);
		}
	}

	private Vector3 _startPosition;

	public void Launch(float force, bool displayTracer)
	{
		// forward movement!
		_propulsion.Launch(force, displayTracer);
	}

	public override void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		// Parse network data!
		AmmunitionNetworkData networkData = new AmmunitionNetworkData(photonView.instantiationData);
		
		// Kept in a field because the launch effect may spawn frames later, after the projectile
		// has moved.
		_startPosition = networkData.startPosition;
		float launchForce = networkData.launchForce;
		float rotationSpeed = networkData.rotationSpeed;
		bool displayTracer = networkData.displayTracer;
		float accuracy = networkData.accuracy;
		_effect.Init(accuracy);
		_propulsion.Init();

		StartCoroutine(LateLaunchEffect());
		
		//  Launch
		Launch(launchForce, displayTracer);
		_propulsion.SetRotationSpeed(rotationSpeed);
	}

	private System.Collections.IEnumerator LateLaunchEffect()
	{
		yield return new WaitUntil(() => SmartPool.HasPool(_launchEffectPoolName));
		
		var launchEffect = SmartPool.Spawn<ParticleSystemDespawnOnPlayComplete>(_launchEffectPoolName, _startPosition, transform.rotation);
		launchEffect.Play();
	}
}
