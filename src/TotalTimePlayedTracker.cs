using UnityEngine;

public class TotalTimePlayedTracker : MonoBehaviour
{
	public static PersistentFloat TotalTimePlayed { get; private set; }

	private float _timer;

	private void Awake()
	{
		// The stored total counts minutes: each full minute adds one, and quitting adds the
		// fraction.
		TotalTimePlayed = new PersistentFloat("TotalTimePlayed", 0.0f);
	}

	private void FixedUpdate()
	{
		_timer += Time.deltaTime;

		// Only add to total time when we've played a full minute
		if (_timer >= 60)
		{
			TotalTimePlayed.Value++;
			// Subtracting keeps the overshoot, e.g. 60.02 s adds 1 and carries 0.02 s.
			_timer -= 60;
		}
	}

	private void OnApplicationQuit()
	{
		// Partial minute at quit, e.g. 30 s left adds 0.5.
		TotalTimePlayed.Value += _timer / 60;
	}
}
