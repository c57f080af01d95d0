using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The trail behind a projectile: the positions it passed, each kept for a short time, drawn in
/// the shooter's team colour.
/// </summary>
public class TracerController : MonoBehaviour
{
	[SerializeField]
	private Renderer _renderer;

	[SerializeField]
	private float _pointLifetime = 0.3f;

	[SerializeField]
	private int _maxPoints = 30;

	private readonly List<Vector3> _positions = new List<Vector3>();
	private readonly List<float> _times = new List<float>();
	private Color _color = Color.white;

	public Color TracerColor
	{
		get { return _color; }
		set
		{
			_color = value;
			if (_renderer != null)
			{
				_renderer.material.color = value;
			}
		}
	}

	public IList<Vector3> Positions { get { return _positions.AsReadOnly(); } }

	private void OnEnable()
	{
		_positions.Clear();
		_times.Clear();
	}

	public void AddPosition(Vector3 position)
	{
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		_positions.Add(position);
		_times.Add(Time.time);
		transform.position = position;

		if (_positions.Count > _maxPoints)
		{
			_positions.RemoveAt(0);
			_times.RemoveAt(0);
		}
	}

	private void Update()
	{
		// Old points fade from the tail of the trail.
		while (_times.Count > 0 && Time.time - _times[0] > _pointLifetime)
		{
			_positions.RemoveAt(0);
			_times.RemoveAt(0);
		}
	}
}
