/*
 * One shop slot: shows an item icon and a price, with a highlight and selector arrow for the
 * selected slot. Setting Loot or Price updates its icon and text, showing a number only for
 * StatBonus values.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopLootView : MonoBehaviour
{
	Image _lootIcon;
	Text _lootText;

	Image _priceIcon;
	Text _priceText;

	Image _highlight;

	GameObject _selectorArrow;

	Loot _loot;
	Loot _price;

	public Loot Loot
	{ 
		get { return _loot; }

		set
		{
			_loot = value;

			if (_loot != null) {
				StatBonus sb = _loot as StatBonus;

				if (sb != null) {
					_lootText.text = sb.Value.ToString ();
				} else {
					_lootText.text = string.Empty;
				}

				_lootIcon.enabled = true;
				_lootIcon.sprite = _loot.WorldIcon;
			} else {
				_lootIcon.enabled = false;
				_lootText.text = string.Empty;
			}
		}
	}

	public Loot Price
	{ 
		get { return _price; }

		set
		{
			_price = value;

			if (_price != null) {
				StatBonus sb = _price as StatBonus;

				if (sb != null) {
					_priceText.text = sb.Value.ToString ();
				} else {
					_priceText.text = string.Empty;
				}

				_priceIcon.enabled = true;
				// The price shows its CalloutIcon, while the item shows its WorldIcon.
				_priceIcon.sprite = _price.CalloutIcon;
			} else {
				_priceIcon.enabled = false;
				_priceText.text = string.Empty;
			}
		}
	}

	public bool Highlighted
	{
		// Read from the highlight only; the setter keeps the selector arrow in step with it.
		get { return _highlight.gameObject.activeSelf; }
		set { _highlight.gameObject.SetActive (value); _selectorArrow.SetActive (value); }
	}

	public string ActionText
	{
		// The label is the Text under the selector arrow, so it is visible only while the slot is
		// highlighted.
		get { return _selectorArrow.GetComponentInChildren<Text> ().text; }
		set { _selectorArrow.GetComponentInChildren<Text> ().text = value; }
	}

	void Awake()
	{
		_lootIcon = transform.Find("Icon").GetComponent<Image>();
		_lootText = _lootIcon.GetComponentInChildren<Text>();

		_priceIcon = transform.Find("PriceIcon").GetComponent<Image>();
		_priceText = _priceIcon.GetComponentInChildren<Text>();

		_highlight = transform.Find ("Highlight").GetComponent<Image>();

		_selectorArrow = transform.Find ("SelectorArrow").gameObject;

		// Slots start unhighlighted; Awake must run before Loot or Price are set, since the
		// setters use the fields found here.
		Highlighted = false;
	}
}
