// A plain stand-in of the third-party I2 Localization Localize component: it sets the Text on its
// object to its term in the current language when it is enabled and when the language changes.
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
	public class Localize : MonoBehaviour
	{
		public string Term;

		void OnEnable()
		{
			OnLocalize();
			LocalizationManager.OnLocalizeEvent += OnLocalize;
		}

		void OnDisable()
		{
			LocalizationManager.OnLocalizeEvent -= OnLocalize;
		}

		void OnLocalize()
		{
			GetComponent<Text>().text = LocalizationManager.GetTermTranslation(Term);
		}
	}
}
