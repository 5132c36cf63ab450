using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bubble with an icon (the Image of a child "Icon", else its own Image) and a text (the first
/// Text below it). It can follow a transform, or grow, fly and shrink between transforms. The
/// parts are looked up on first use, because callers fill callouts that have never been active.
/// </summary>
public class Callout : MonoBehaviour
{
	public float GrowDuration = 0.2f;
	public float MoveDuration = 0.5f;

	private bool _initialized;
	private Text _text;
	private Image _icon;
	private Scaler _scaler;
	private Vector3 _baseScale;
	private Transform _trackingTarget;
	private Coroutine _motionCoroutine;

	public string Text
	{
		set
		{
			Initialize();
			if (_text != null)
			{
				_text.text = value;
			}
		}
	}

	public Sprite Icon
	{
		set
		{
			Initialize();
			if (_icon != null)
			{
				_icon.sprite = value;
				_icon.enabled = value != null;
			}
		}
	}

	public Color IconColor
	{
		get
		{
			Initialize();
			return _icon != null ? _icon.color : Color.white;
		}
		set
		{
			Initialize();
			if (_icon != null)
			{
				_icon.color = value;
			}
		}
	}

	public Scaler Scaler
	{
		get
		{
			Initialize();
			return _scaler;
		}
	}

	/// <summary>
	/// Added to the tracked or grown-at position.
	/// </summary>
	public Vector2 Offset { get; set; }

	void Awake()
	{
		Initialize();
	}

	private void Initialize()
	{
		if (!_initialized)
		{
			_initialized = true;
			_text = GetComponentInChildren<Text>(true);
			Transform iconTransform = transform.Find("Icon");
			_icon = iconTransform != null ? iconTransform.GetComponent<Image>() : GetComponent<Image>();
			_scaler = GetComponent<Scaler>();
			_baseScale = transform.localScale;
		}
	}

	/// <summary>
	/// Keeps the callout at the target (plus Offset) until it moves or tracks something else.
	/// </summary>
	public void StartTracking(Transform target)
	{
		StopMotion();
		_trackingTarget = target;
		FollowTarget();
	}

	void LateUpdate()
	{
		FollowTarget();
	}

	private void FollowTarget()
	{
		if (_trackingTarget != null)
		{
			SetPosition((Vector2)_trackingTarget.position + Offset);
		}
	}

	/// <summary>
	/// Shows the callout at the target (plus Offset), growing from nothing.
	/// </summary>
	public Coroutine GrowUp(Transform target)
	{
		Initialize();
		gameObject.SetActive(true);
		return StartMotion(DoGrowUp(target));
	}

	/// <summary>
	/// Flies to the target plus offset, following the target if it moves meanwhile.
	/// </summary>
	public Coroutine MoveTo(Transform target, Vector2 offset)
	{
		Initialize();
		return StartMotion(DoMoveTo(target, offset));
	}

	/// <summary>
	/// Sinks into the target while shrinking to nothing.
	/// </summary>
	public Coroutine ShrinkDown(Transform target)
	{
		Initialize();
		return StartMotion(DoShrinkDown(target));
	}

	private Coroutine StartMotion(IEnumerator motion)
	{
		StopMotion();
		if (!isActiveAndEnabled)
		{
			return null;
		}
		_motionCoroutine = StartCoroutine(motion);
		return _motionCoroutine;
	}

	private void StopMotion()
	{
		_trackingTarget = null;
		if (_motionCoroutine != null)
		{
			StopCoroutine(_motionCoroutine);
			_motionCoroutine = null;
		}
	}

	private void SetPosition(Vector2 position)
	{
		transform.position = new Vector3(position.x, position.y, transform.position.z);
	}

	IEnumerator DoGrowUp(Transform target)
	{
		SetPosition((Vector2)target.position + Offset);
		float time = 0f;
		while (time < GrowDuration)
		{
			transform.localScale = _baseScale * (time / GrowDuration);
			yield return null;
			time += Time.unscaledDeltaTime;
		}
		transform.localScale = _baseScale;
		_motionCoroutine = null;
	}

	IEnumerator DoMoveTo(Transform target, Vector2 offset)
	{
		Vector2 start = transform.position;
		float time = 0f;
		while (time < MoveDuration && target != null)
		{
			// Eases out: fast at the start, slowing into the target.
			float t = time / MoveDuration;
			t = 1f - (1f - t) * (1f - t);
			SetPosition(Vector2.Lerp(start, (Vector2)target.position + offset, t));
			yield return null;
			time += Time.unscaledDeltaTime;
		}
		if (target != null)
		{
			SetPosition((Vector2)target.position + offset);
		}
		_motionCoroutine = null;
	}

	IEnumerator DoShrinkDown(Transform target)
	{
		Vector2 start = transform.position;
		Vector3 startScale = transform.localScale;
		float time = 0f;
		while (time < GrowDuration && target != null)
		{
			float t = time / GrowDuration;
			SetPosition(Vector2.Lerp(start, target.position, t));
			transform.localScale = startScale * (1f - t);
			yield return null;
			time += Time.unscaledDeltaTime;
		}
		transform.localScale = Vector3.zero;
		_motionCoroutine = null;
	}
}
