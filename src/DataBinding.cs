/*
 * When the source reports a change to the watched property, the value is cast to T and handed to
 * the subclass's SetTargetValue. It then pulses the scaler and flashes the companion text.
 */
using UnityEngine;

/// <summary>
/// DataBindings are for a single field (attribute).
/// For example, the field FirstName could have a DataBinding
/// </summary>
public abstract class DataBinding<T> : DataBinding
{
	public abstract void SetTargetValue(T value);

	protected override void Source_PropertyChanged(string propertyName, object value)
	{
		if (propertyName == PropertyName)
		{
			// A null value becomes default(T), such as 0 for int. Any other value that can't be
			// assigned to T is logged and ignored.
			if (value == null || value is T || typeof(T).IsAssignableFrom(value.GetType()))
			{
				SetTargetValue(value == null ? default(T) : (T)value);
				if (Scaler != null)
				{
					Scaler.Pulse();
				}

				// Skipped while the companion's fader is already fading, so rapid changes don't
				// start overlapping color lerps.
				if (isActiveAndEnabled && CompanionText != null && CompanionText.GetComponent<Fader>().isColorFading() == false)
				{
					CompanionText.GetComponent<Scaler>().Pulse();
					StartCoroutine(CompanionText.GetComponent<Fader>().DoColorLerp(0.28f, FlashColor, Color.white));
				}
			}
			else
			{
				Debug.LogError("Source value is not the correct type. Received: " + value.GetType() + ", Expected: " + typeof(T));
			}
		}
	}
}
