using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A panel that slides Distance toward its Direction to close, then hides, and slides back to
/// where it was placed to open. _open is the state it starts in.
/// </summary>
public class SlidingPanel : MonoBehaviour
{
	public SlideDirection Direction = SlideDirection.Down;
	public float Distance = 200f;
	public float Duration = 0.25f;
	[SerializeField]
	private bool _open = true;

	private bool _initialized;
	private Vector3 _openPosition;
	private Coroutine _slideCoroutine;

	public event Action<bool> OpenChanged;

	public bool Open
	{
		get { return _open; }
		set
		{
			if (_open != value)
			{
				Initialize();
				_open = value;
				if (_open)
				{
					gameObject.SetActive(true);
				}
				Slide();
				if (OpenChanged != null)
				{
					OpenChanged(_open);
				}
			}
		}
	}

	/// <summary>
	/// A panel that starts closed hides at once, so the components after this one on its object
	/// only wake when it first opens.
	/// </summary>
	void Awake()
	{
		Initialize();
		if (!_open)
		{
			transform.localPosition = ClosedPosition();
			gameObject.SetActive(false);
		}
	}

	private void Initialize()
	{
		if (!_initialized)
		{
			_initialized = true;
			_openPosition = transform.localPosition;
		}
	}

	private Vector3 ClosedPosition()
	{
		Vector3 offset = Vector3.zero;
		switch (Direction)
		{
			case SlideDirection.Left:
				offset = new Vector3(-Distance, 0f, 0f);
				break;
			case SlideDirection.Up:
				offset = new Vector3(0f, Distance, 0f);
				break;
			case SlideDirection.Right:
				offset = new Vector3(Distance, 0f, 0f);
				break;
			case SlideDirection.Down:
				offset = new Vector3(0f, -Distance, 0f);
				break;
		}
		return _openPosition + offset;
	}

	private void Slide()
	{
		if (_slideCoroutine != null)
		{
			StopCoroutine(_slideCoroutine);
			_slideCoroutine = null;
		}
		if (isActiveAndEnabled)
		{
			_slideCoroutine = StartCoroutine(DoSlide());
		}
		else
		{
			transform.localPosition = _open ? _openPosition : ClosedPosition();
		}
	}

	IEnumerator DoSlide()
	{
		Vector3 from = transform.localPosition;
		Vector3 to = _open ? _openPosition : ClosedPosition();
		float time = 0f;
		while (time < Duration)
		{
			transform.localPosition = Vector3.Lerp(from, to, time / Duration);
			yield return null;
			time += Time.unscaledDeltaTime;
		}
		transform.localPosition = to;
		_slideCoroutine = null;
		if (!_open)
		{
			gameObject.SetActive(false);
		}
	}
}
