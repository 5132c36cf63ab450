/*
 * Shake runs a coroutine that jitters the object's local position around where it stood, shrinking
 * the jitter linearly to nothing by the end of the duration.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes this object's local position by up to magnitude, fading out over the duration.
/// </summary>
public class CameraShake : MonoBehaviour
{
	private Vector3 _restPosition;
	private Coroutine _shakeCoroutine;

	public void Shake(float magnitude, float duration)
	{
		if (_shakeCoroutine != null)
		{
			// The old shake is stopped and the object put back first, because DoShake takes the
			// current position as its rest and would otherwise keep the offset.
			StopCoroutine(_shakeCoroutine);
			transform.localPosition = _restPosition;
		}
		_shakeCoroutine = StartCoroutine(DoShake(magnitude, duration));
	}

	private void OnDisable()
	{
		if (_shakeCoroutine != null)
		{
			_shakeCoroutine = null;
			transform.localPosition = _restPosition;
		}
	}

	IEnumerator DoShake(float magnitude, float duration)
	{
		_restPosition = transform.localPosition;
		float time = 0f;
		while (time < duration)
		{
			Vector2 offset = Random.insideUnitCircle * magnitude * (1f - time / duration);
			transform.localPosition = _restPosition + (Vector3)offset;
			yield return null;
			time += Time.deltaTime;
		}
		transform.localPosition = _restPosition;
		_shakeCoroutine = null;
	}
}
