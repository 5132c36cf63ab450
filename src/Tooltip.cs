using UnityEngine;

/// <summary>
/// Holds the text shown for the object it sits on; an empty or null text means no tooltip.
/// </summary>
public class Tooltip : MonoBehaviour
{
	public string Text;
}
