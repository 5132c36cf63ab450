/*
 * Spawns BuffView instances from a prefab under this object and tracks them in a list, so Clear
 * can destroy them all. Roll adds up one random pick from each view's range and writes each pick
 * into that view's callout. The list is created in Awake, so every other method relies on Awake
 * having run.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffViewHost : MonoBehaviour
{
	public List<BuffView> BuffViews { get; private set; }
	public GameObject BuffViewPrefab;

	void Awake()
	{
		BuffViews = new List<BuffView>();
	}

	public BuffView Add()
	{
		BuffView newBuffView = Instantiate(BuffViewPrefab).GetComponent<BuffView>();
		newBuffView.transform.SetParent(transform, true);
		newBuffView.transform.localScale = Vector3.one;
		BuffViews.Add(newBuffView);
		return newBuffView;
	}

	public void Clear()
	{
		for (int i = 0; i < BuffViews.Count; i++)
		{
			Destroy(BuffViews[i].gameObject);
		}
		BuffViews.Clear();
	}

	/// <summary>
	/// An empty list, or one where every view's bounds are equal, returns false.
	/// </summary>
	public bool NeedsRoll()
	{
		bool isRollNeeded = false;
		for (int i = 0; i < BuffViews.Count; i++)
		{
			if (BuffViews[i].MinValue != BuffViews[i].MaxValue)
			{
				isRollNeeded = true;
                break;
			}
		}
		return isRollNeeded;
	}

	public int Roll()
	{
		int sum = 0;
		for (int i = 0; i < BuffViews.Count; i++)
		{
			// Unity's integer Random.Range excludes the upper bound, hence the +1: min 2, max 5
			// yields a value from 2 to 5.
			int value = Random.Range(BuffViews[i].MinValue, BuffViews[i].MaxValue+1);
			sum += value;
			BuffViews[i].ValueCallout.Text = value.ToString();
		}
		return sum;
	}
}
