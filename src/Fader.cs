using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Colour and alpha animations for the Graphic (Text, Image) or SpriteRenderer on this object.
/// </summary>
public class Fader : MonoBehaviour
{
	public enum FadeDirection
	{
		In
	}

	private Graphic _graphic;
	private SpriteRenderer _spriteRenderer;
	private Coroutine _routine;
	private float _lerpEndTime;
	private bool _bouncing;
	private float _bounceDuration;
	private Color _bounceFrom, _bounceTo;
	private float _bounceRepeatCount;

	private Color Color
	{
		get
		{
			FindTarget();
			if (_graphic != null)
			{
				return _graphic.color;
			}
			return _spriteRenderer != null ? _spriteRenderer.color : Color.white;
		}
		set
		{
			FindTarget();
			if (_graphic != null)
			{
				_graphic.color = value;
			}
			if (_spriteRenderer != null)
			{
				_spriteRenderer.color = value;
			}
		}
	}

	/// <summary>
	/// A lerp counts as running until its duration has passed, even when it was started on
	/// another component (DataBinding runs DoColorLerp itself).
	/// </summary>
	public bool isColorFading()
	{
		return _bouncing || Time.time < _lerpEndTime;
	}

	/// <summary>
	/// Fades the alpha from 0 to 1 (In), keeping the colour.
	/// </summary>
	public void Fade(FadeDirection direction, float duration)
	{
		Color from = Color;
		Color to = from;
		from.a = 0f;
		to.a = 1f;
		StopRoutine();
		Color = from;
		if (isActiveAndEnabled)
		{
			_routine = StartCoroutine(DoColorLerp(duration, from, to));
		}
		else
		{
			Color = to;
		}
	}

	public IEnumerator DoColorLerp(float duration, Color from, Color to)
	{
		_lerpEndTime = Time.time + duration;
		float time = 0f;
		while (time < duration)
		{
			Color = Color.Lerp(from, to, time / duration);
			yield return null;
			time += Time.deltaTime;
		}
		Color = to;
	}

	/// <summary>
	/// Goes from one colour to the other and back, each way taking duration; a negative repeat
	/// count bounces until StopColorLerp.
	/// </summary>
	public void BounceColor(float duration, Color from, Color to, float repeatCount)
	{
		StopRoutine();
		_bouncing = true;
		_bounceDuration = duration;
		_bounceFrom = from;
		_bounceTo = to;
		_bounceRepeatCount = repeatCount;
		if (isActiveAndEnabled)
		{
			_routine = StartCoroutine(DoBounceColor());
		}
	}

	/// <summary>
	/// Stops any colour animation and resets the colour to white.
	/// </summary>
	public void StopColorLerp()
	{
		StopRoutine();
		_bouncing = false;
		_lerpEndTime = 0f;
		Color = Color.white;
	}

	private void OnEnable()
	{
		// Deactivation ends coroutines; a bounce without end resumes when the object shows again.
		if (_bouncing)
		{
			_routine = StartCoroutine(DoBounceColor());
		}
	}

	private void FindTarget()
	{
		if (_graphic == null && _spriteRenderer == null)
		{
			_graphic = GetComponent<Graphic>();
			_spriteRenderer = GetComponent<SpriteRenderer>();
		}
	}

	private void StopRoutine()
	{
		if (_routine != null)
		{
			StopCoroutine(_routine);
			_routine = null;
		}
	}

	private IEnumerator DoBounceColor()
	{
		int count = 0;
		while (_bounceRepeatCount < 0f || count < _bounceRepeatCount)
		{
			yield return DoColorLerp(_bounceDuration, _bounceFrom, _bounceTo);
			yield return DoColorLerp(_bounceDuration, _bounceTo, _bounceFrom);
			count++;
		}
		_bouncing = false;
		_routine = null;
	}
}
