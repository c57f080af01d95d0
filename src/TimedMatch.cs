/// <summary>
/// A match that ends MatchLength seconds after its start; the team with the higher score wins.
/// </summary>
public class TimedMatch : GameMode
{
	/// <summary>
	/// Seconds left in the match, or until its start while it has not started; 0 when the room
	/// has not been started.
	/// </summary>
	public float TimeRemaining
	{
		get
		{
			double? startTime = MatchStartTime;
			if (!startTime.HasValue)
			{
				return 0f;
			}
			if (PhotonNetwork.time < startTime.Value)
			{
				return (float)(startTime.Value - PhotonNetwork.time);
			}
			return UnityEngine.Mathf.Max(0f, (float)(startTime.Value + MatchLength - PhotonNetwork.time));
		}
	}

	protected override void Update()
	{
		base.Update();

		if (PhotonNetwork.inRoom && MatchStartTime.HasValue && !MatchHasEnded)
		{
			RaiseUpdateGameTime(TimeRemaining, PhotonNetwork.time >= MatchStartTime.Value);
		}
	}

	protected override bool IsMatchOver()
	{
		double? startTime = MatchStartTime;
		return MatchLength > 0f && startTime.HasValue && PhotonNetwork.time >= startTime.Value + MatchLength;
	}
}
