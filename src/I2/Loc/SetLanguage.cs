/*
 * Component that switches the localization language to _Language. It only switches when
 * LocalizationManager.HasLanguage accepts that name; otherwise the current language is kept.
 * OnClick calls ApplyLanguage.
 */
using UnityEngine;

namespace I2.Loc
{
    [AddComponentMenu("I2/Localization/SetLanguage")]
    public class SetLanguage : MonoBehaviour
    {
        public string _Language;

        void OnClick()
        {
            ApplyLanguage();
        }

        public void ApplyLanguage()
        {
            if (LocalizationManager.HasLanguage(_Language, true, true))
                LocalizationManager.CurrentLanguage = _Language;
        }
    }
}
