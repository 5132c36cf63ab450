// A plain replacement of the third-party Colorful Gaussian blur effect: it keeps the blur amount
// that the camera would apply (0 = sharp, 1 = fully blurred); nothing is rendered.
using UnityEngine;

namespace Colorful
{
	public class GaussianBlur : BaseEffect
	{
		public float Amount = 1f;
	}
}
