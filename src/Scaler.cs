using System.Collections;
using UnityEngine;

/// <summary>
/// Scale animations around the scale the object has when an animation starts: a single pulse, or
/// a bounce that repeats until Stop. Runs on unscaled time, so it also plays while the game is
/// paused.
/// </summary>
public class Scaler : MonoBehaviour
{
	public float PulseScale = 1.25f;
	public float PulseDuration = 0.25f;
	public float BounceScale = 1.15f;
	public float BouncePeriod = 0.6f;

	private Vector3 _baseScale;
	private Coroutine _routine;
	private bool _animating;
	private bool _bouncing;

	/// <summary>
	/// Returns null when the object is inactive or bouncing; yielding null waits a single frame.
	/// </summary>
	public Coroutine Pulse()
	{
		if (!isActiveAndEnabled || _bouncing)
		{
			return null;
		}
		StopRoutine();
		_routine = StartCoroutine(DoPulse());
		return _routine;
	}

	public void Bounce()
	{
		if (_bouncing)
		{
			return;
		}
		_bouncing = true;
		if (isActiveAndEnabled)
		{
			StopRoutine();
			_routine = StartCoroutine(DoBounce());
		}
	}

	public void Stop()
	{
		_bouncing = false;
		StopRoutine();
	}

	private void OnEnable()
	{
		// A bounce asked for while inactive starts once the object shows.
		if (_bouncing)
		{
			_routine = StartCoroutine(DoBounce());
		}
	}

	private void OnDisable()
	{
		// Deactivation ends the coroutines, so the scale is put back here.
		_routine = null;
		if (_animating)
		{
			transform.localScale = _baseScale;
			_animating = false;
		}
	}

	private void StopRoutine()
	{
		if (_routine != null)
		{
			StopCoroutine(_routine);
			_routine = null;
		}
		if (_animating)
		{
			transform.localScale = _baseScale;
			_animating = false;
		}
	}

	private void BeginAnimation()
	{
		_baseScale = transform.localScale;
		_animating = true;
	}

	private IEnumerator DoPulse()
	{
		BeginAnimation();
		float time = 0f;
		while (time < PulseDuration)
		{
			float factor = 1f + (PulseScale - 1f) * Mathf.Sin(Mathf.PI * time / PulseDuration);
			transform.localScale = _baseScale * factor;
			yield return null;
			time += Time.unscaledDeltaTime;
		}
		transform.localScale = _baseScale;
		_animating = false;
		_routine = null;
	}

	private IEnumerator DoBounce()
	{
		BeginAnimation();
		float time = 0f;
		while (true)
		{
			float factor = 1f + (BounceScale - 1f) * Mathf.Abs(Mathf.Sin(Mathf.PI * time / BouncePeriod));
			transform.localScale = _baseScale * factor;
			yield return null;
			time += Time.unscaledDeltaTime;
		}
	}
}
