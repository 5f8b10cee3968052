/*
 * Spreads a delta evenly over a duration: each Advance returns the share for the elapsed time,
 * clamped to the time left, so the returns sum to delta. E.g. 30 over 0.15 s gives 4 for a 0.02 s
 * step.
 */
using UnityEngine;

public class TimeDeltaAction
{
	private float speed;

	public float Duration
	{
		get;
		private set;
	}

	public float Delta
	{
		get;
		private set;
	}

	public TimeDeltaAction(float duration, float delta)
	{
		this.Duration = duration;
		this.Delta = delta;
		// A zero or negative duration leaves speed at 0, so Advance returns 0 and IsEnded is true
		// at once.
		if (duration > 0f)
		{
			this.speed = delta / duration;
		}
	}

	public float Advance(float timeDelta)
	{
		float duration = timeDelta;
		if (this.Duration < timeDelta)
		{
			duration = this.Duration;
		}
		this.Duration -= duration;
		return this.speed * duration;
	}

	public bool IsEnded()
	{
		return this.Duration <= 0f;
	}
}
