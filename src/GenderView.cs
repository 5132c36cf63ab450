/*
 * Shows a Gender as the GenderIcons sprite at the enum's integer value.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenderView : DataBinding<Gender>
{
	public Sprite[] GenderIcons;

	private Image _imageComponent;

	protected override void Awake()
	{
		base.Awake();
		_imageComponent = GetComponent<Image>();
	}

	public override void SetTargetValue(Gender gender)
	{
		Sprite sprite = null;
		// A value past the end of the array clears the image instead of indexing out of range.
		if ((int) gender < GenderIcons.Length)
		{
			sprite = GenderIcons[(int) gender];
		}

		_imageComponent.sprite = sprite;
	}
}
