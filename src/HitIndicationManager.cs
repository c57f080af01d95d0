/*
 * Spawns pooled arrow indicators and places each on a circle around a HUD rect's centre, pointing
 * toward where a hit came from. In third-person aim the direction comes from projecting the hit
 * onto the screen; otherwise it comes from the hit's position in the snail transform's local
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Snails;

public class HitIndicationManager : MonoBehaviour
{
	[SerializeField]
	private HitIndicationController _hitIndicatorPrefab;

	[SerializeField]
	private RectTransform _rect;

	[SerializeField]
	private CanvasScaler _canvasScaler;

	public CameraStateController Cam;
	[SerializeField]
	private float _hitIndicatorRadius = 25.0f;

	public void IndicateHit(Vector3 worldPosition,Transform snail)
	{
		var indicator = SmartPool.Spawn<HitIndicationController>("HitIndicationArrow");
		PositionIndictor(indicator, worldPosition, snail);
	}

	private void PositionIndictor(HitIndicationController indicator, Vector3 worldPosition,Transform snail)
	{
		var center = _rect.position;
		center.z = 0.0f;

		Vector3 directionToTarget;

		// Both points have z set to 0, so the direction and the arrow stay in the canvas plane.
		if(Cam.CurrentAimMode == AimMode.ThirdPerson)
		{
			var screenPoint = Camera.main.WorldToScreenPoint(worldPosition);
			screenPoint.z = center.z;
			directionToTarget = (screenPoint - center).normalized;
		}
		else
		{
			//Local Space direction
			directionToTarget = snail.InverseTransformPoint(worldPosition);

			//Flatting local space direction out
			directionToTarget = Vector3.ProjectOnPlane(directionToTarget, Vector3.up);

			// Local forward (z) becomes screen up (y). For example, a hit at local (0,0,5) gives
			// (0,1,0), so the arrow points up, while x keeps left and right.
			directionToTarget.y = directionToTarget.z;
			directionToTarget.z = 0;
			directionToTarget.Normalize();
		}

		// The radius is in reference pixels and is multiplied by scaleFactor: 25 at scale 2 puts
		// the arrow 50 units from the centre. Setting up then rotates the sprite to face the hit.
		indicator.Rect.position = _rect.position + directionToTarget * _hitIndicatorRadius * _canvasScaler.scaleFactor;
		indicator.Rect.up = directionToTarget;
	}
}
