using UnityEngine;

/// <summary>
/// Allows a GameObject's transform to rotate towards the position of
/// the main camera without inherit the camera's rotation.
/// </summary>
public class LookAtCamera : MonoBehaviour {

	Transform _targetTransform;				//Stores the transform of the camera that we want to look at
	Vector3 _lookAtPosition = Vector3.zero;	//Camera position we want to look at

	//Determine which axis we want to rotate on
	[SerializeField] bool _rotateX = true;
	[SerializeField] bool _rotateY = true;
	[SerializeField] bool _rotateZ = true;
	
	/// <summary>
	/// MonoBehaviour method called once per frame at update.
	/// </summary>
	void Update ()
	{
		//Get our reference to the camera's transform
		if(Camera.main != null)
		{
			// Re-read every frame so a change of main camera is followed.
			_targetTransform = Camera.main.transform;
			
			if(_targetTransform != null)
			{
				//Figure out the position we want to rotate to
				_lookAtPosition.x = _rotateX ? _targetTransform.position.x : transform.position.x;
				_lookAtPosition.y = _rotateY ? _targetTransform.position.y : transform.position.y;
				_lookAtPosition.z = _rotateZ ? _targetTransform.position.z : transform.position.z;
				
				//Rotate to the posiiton
				transform.LookAt(_lookAtPosition);
			}
		}
	}
}
