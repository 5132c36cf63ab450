/*
 * Shows a buff's name and its value range in a child callout, and rewrites the callout whenever
 * either bound is set. Awake looks up the text, callout and sliding panel, so it must run before
 * any property is used.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuffView : MonoBehaviour
{
	public string Name
	{
		get
		{
			return _nameText.text;
		}
		set
		{
			_nameText.text = value;
		}
	}

	public Callout ValueCallout { get; private set; }
	public SlidingPanel SlidingPanel { get; private set; }

	public int MinValue
	{
		get
		{
			return _minValue;
		}
		set
		{
			_minValue = value;
			RefreshCalloutText();
		}
	}

	public int MaxValue
	{
		get
		{
			return _maxValue;
		}
		set
		{
			_maxValue = value;
			RefreshCalloutText();
		}
	}

	private Text _nameText;
	private int _minValue;
	private int _maxValue;

	void Awake()
	{
		// Expects a child object named NameText that carries a Text component.
		_nameText = transform.Find("NameText").GetComponent<Text>();
		ValueCallout = GetComponentInChildren<Callout>();
		SlidingPanel = GetComponent<SlidingPanel>();
	}

	void RefreshCalloutText()
	{
		// Shows one number when the bounds match, else a range: min 2, max 5 gives "2-5", and min
		// 3, max 3 gives "3".
		string bonusText = _maxValue.ToString();
		if (_minValue != _maxValue)
		{
			bonusText = _minValue.ToString() + "-" + bonusText;
		}
		ValueCallout.Text = bonusText;
	}
}
