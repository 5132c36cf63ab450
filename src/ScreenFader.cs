using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A full-screen image whose colour covers the view, e.g. fading to black between generations.
/// </summary>
public class ScreenFader : MonoBehaviour
{
	private Image _image;
	private Coroutine _fadeCoroutine;

	public Color Color
	{
		get { return _image.color; }
		set { _image.color = value; }
	}

	void Awake()
	{
		_image = GetComponent<Image>();
	}

	/// <summary>
	/// Goes from the current colour to the given one; a new fade replaces a running one.
	/// </summary>
	public Coroutine FadeTo(Color color, float duration)
	{
		if (_fadeCoroutine != null)
		{
			StopCoroutine(_fadeCoroutine);
		}
		_fadeCoroutine = StartCoroutine(DoFadeTo(color, duration));
		return _fadeCoroutine;
	}

	IEnumerator DoFadeTo(Color color, float duration)
	{
		Color from = Color;
		float time = 0f;
		while (time < duration)
		{
			Color = Color.Lerp(from, color, time / duration);
			yield return null;
			time += Time.unscaledDeltaTime;
		}
		Color = color;
		_fadeCoroutine = null;
	}
}
