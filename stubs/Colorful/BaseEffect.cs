// A plain replacement of the third-party Colorful image effects base: nothing is rendered here,
// an effect is a camera component that holds its settings.
using UnityEngine;

namespace Colorful
{
	public abstract class BaseEffect : MonoBehaviour
	{
	}
}
