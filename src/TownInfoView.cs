/*
 * Shows a town's tribute and up to four trait icons, taken from a live Town or, when
 * ManuallyPopulated is set, from a TownType passed in directly. Refresh runs on enable and when
 * TargetTown changes, and in manual mode it replays the last TownType given. Both paths count
 * traits per EquipmentType and order them from fewest to most. They then fill the trait slots with
 * icons and localized tooltips and hide the unused slots. Children are found by fixed names, and
 * the trait images need a Tooltip component.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using System.Text.RegularExpressions;

/// <summary>
/// A MonoBehaviour that shows a town's tribute and traits.
/// </summary>
public class TownInfoView : MonoBehaviour
{
    private LootView _tributeView;
    private Text _tributeText;

    private Image[] _traitImages;

    /// <summary>
    /// A reused map from trait type to count, cleared at the start of each refresh.
    /// </summary>
    Dictionary<EquipmentType, int> _townTraitCounts;

    private Town _targetTown;

    public bool ManuallyPopulated;
    /// <summary>
    /// The last TownType passed to RefreshFromTownType, which Refresh redraws from in manual mode.
    /// </summary>
    private TownType _townTypeManualData;

    public Town TargetTown
    {
        get
        {
            return _targetTown;
        }
        set
        {
            // Assigning the same town again does not refresh.
            if (_targetTown != value)
            {
                _targetTown = value;
                Refresh();
            }
        }
    }

    private void Awake()
    {
        // Tributes
        Transform tributeBack = transform.Find("TributeBack");
        _tributeView = tributeBack.Find("Tribute Icon").GetComponent<LootView>();
        _tributeText = tributeBack.Find("Tribute Text").GetComponent<Text>();

        // Traits
        Transform traitsBack = transform.Find("TraitsBack");
        // There are at most four trait slots, taken in order from the first children of
        // TraitsBack.
        _traitImages = new Image[4];
        for (int i = 0; i < traitsBack.childCount && i < _traitImages.Length; i++)
        {
            _traitImages[i] = traitsBack.GetChild(i).GetComponent<Image>();
        }
        _townTraitCounts = new Dictionary<EquipmentType, int>();


    }

    private void OnEnable()
    {
        Refresh();
    }

    /// <summary>
    /// Refreshes the info view from a town type, instead of town data.
    /// </summary>
    public void RefreshFromTownType(TownType townType)
    {
        if (townType != null)
        {
            // Stored first so that later Refresh calls in manual mode redraw from this type.
            _townTypeManualData = townType;

            // Handle the tributes
            if (townType.Tributes.Length > 0)
            {
                var tribute = townType.Tributes[0];
				// This writes StatBonusValue into the tribute object held in the type's Tributes
				// array. The new value therefore stays on that shared object, not just in this
				// view.
				if (tribute is StatBonus)
				{
					(tribute as StatBonus).Value = townType.StatBonusValue;
				}
                _tributeView.SetTargetValue(tribute);
                // A null first tribute shows the "No tribute." text instead.
                if (tribute != null)
                    _tributeText.text = string.Format(I2.Loc.ScriptLocalization.Get("Town tribute description"), townType.SpawnDelay.ToString());
                else
                    _tributeText.text = I2.Loc.ScriptLocalization.Get("No tribute.");


                if (tribute != null)
                {
                    // Replaces the tooltip that LootView just set, using the tribute's own GetName
                    // and GetDescription.
                    string tooltipText = "<color=yellow>" + tribute.GetName() + "</color>: " + tribute.GetDescription();
                    _tributeView.gameObject.GetComponent<Tooltip>().Text = tooltipText;
                }
            }
            else
            {
                // An empty tribute list clears both the icon and the caption.
                _tributeView.SetTargetValue(null);
                _tributeText.text = null;
            }

            // Handle traits
            _townTraitCounts.Clear();
            // For example, traits A, A, B and null give A a count of 2 and B a count of 1; null
            // entries are skipped.
            var traitRef = townType.Traits;
            for (int i = 0; i < traitRef.Length; i++)
            {
                if (traitRef[i] != null)
                {
                    if (_townTraitCounts.ContainsKey(traitRef[i].Type))
                    {
                        _townTraitCounts[traitRef[i].Type]++;
                    }
                    else
                    {
                        _townTraitCounts.Add(traitRef[i].Type, 1);
                    }
                }
            }

            // sorry
            List<KeyValuePair<EquipmentType, int>> sortList = new List<KeyValuePair<EquipmentType, int>>(_townTraitCounts.Count);
            foreach (var item in _townTraitCounts)
            {
                sortList.Add(item);
            }
            // Sorting is ascending by count, so that example shows B before A. List.Sort is
            // unstable, so tied counts have no fixed order.
            sortList.Sort((x, y) => x.Value.CompareTo(y.Value));

            string traitKey = string.Empty;
            // A fifth or later distinct trait type gets no slot.
            for (int i = 0; i < _traitImages.Length; i++)
            {
                if (i < sortList.Count)
                {
                    _traitImages[i].gameObject.SetActive(true);
                    _traitImages[i].sprite = LootFactory.GetIcon(sortList[i].Key);
                    // The label key comes from the enum name, and the description key appends "
                    // Description" to it.
                    traitKey = GetFormattedTraitKey(sortList[i].Key.ToString());
                    _traitImages[i].gameObject.GetComponent<Tooltip>().Text = "<color=yellow>" + I2.Loc.ScriptLocalization.Get(traitKey) + "</color>: " + I2.Loc.ScriptLocalization.Get(traitKey + " Description");
                }
                else
                {
                    _traitImages[i].gameObject.SetActive(false);
                    _traitImages[i].sprite = null;
                    _traitImages[i].gameObject.GetComponent<Tooltip>().Text = string.Empty;
                }
            }
        }
    }

    void Refresh()
    {
        // Before any RefreshFromTownType call the stored type is null, so nothing is redrawn.
        if (ManuallyPopulated)
        {
            RefreshFromTownType(_townTypeManualData);
            return;
        }

        // handle the town
        if (_targetTown != null)
        {
            // A town without a LootProducer shows no tribute.
            LootProducer lootProducer = (_targetTown.GetComponent<LootProducer>());
            // Handle the tributes
            if (lootProducer != null)
            {
                // Unlike the manual path, this leaves the tooltip as LootView builds it from the
                // loot's localization keys.
                Loot tribute = lootProducer.Loot;
                _tributeView.SetTargetValue(lootProducer.Loot);
                if (tribute != null)
                    _tributeText.text = string.Format(I2.Loc.ScriptLocalization.Get("Town tribute description"), lootProducer.SpawnDelay.ToString());
                else
                    _tributeText.text = I2.Loc.ScriptLocalization.Get("No tribute.");
            }
            else
            {
                _tributeText.text = null;
                _tributeView.SetTargetValue(null);
            }

            // Handle the traits
            _townTraitCounts.Clear();
            // Uses the same counting, sorting and slot filling as RefreshFromTownType, driven by
            // the town's TownType.
            var traitRef = _targetTown.TownType.Traits;
            for (int i = 0; i < traitRef.Length; i++)
            {
                if (traitRef[i] != null)
                {
                    if (_townTraitCounts.ContainsKey(traitRef[i].Type))
                    {
                        _townTraitCounts[traitRef[i].Type]++;
                    }
                    else
                    {
                        _townTraitCounts.Add(traitRef[i].Type, 1);
                    }
                }
            }

            // sorry
            List<KeyValuePair<EquipmentType, int>> sortList = new List<KeyValuePair<EquipmentType, int>>(_townTraitCounts.Count);
            foreach (var item in _townTraitCounts)
            {
                sortList.Add(item);
            }
            sortList.Sort((x, y) => x.Value.CompareTo(y.Value));

            string traitKey = string.Empty;
            for (int i = 0; i < _traitImages.Length; i++)
            {
                if (i < sortList.Count)
                {
                    _traitImages[i].gameObject.SetActive(true);
                    _traitImages[i].sprite = LootFactory.GetIcon(sortList[i].Key);
                    traitKey = GetFormattedTraitKey(sortList[i].Key.ToString());
                    _traitImages[i].gameObject.GetComponent<Tooltip>().Text = "<color=yellow>" + I2.Loc.ScriptLocalization.Get(traitKey) + "</color>: " + I2.Loc.ScriptLocalization.Get(traitKey + " Description");
                }
                else
                {
                    _traitImages[i].gameObject.SetActive(false);
                    _traitImages[i].sprite = null;
                    _traitImages[i].gameObject.GetComponent<Tooltip>().Text = string.Empty;
                }
            }
        }
    }

    private string GetFormattedTraitKey(string rawKey)
    {
        // TrimEnd strips every trailing '1', so "Sword11" becomes "Sword", while other final
        // digits stay. The regex then puts a space before each inner capitalized word, capital run
        // or digit run, so "HeavyArmor" becomes "Heavy Armor".
        string formTrait = rawKey;
        // Remove numeric endings
        formTrait = formTrait.TrimEnd(new char[] { '1' });
        // Put spaces in-between uppercase letters.
        formTrait = Regex.Replace(formTrait, @"(?<a>(?<!^)((?:[A-Z][a-z])|(?:(?<!^[A-Z]+)[A-Z0-9]+(?:(?=[A-Z][a-z])|$))|(?:[0-9]+)))", @" ${a}");
        return formTrait;
    }
}
