/*
 * Shop event scene whose item slots are ShopLootView children. StartSequence fills the slots from
 * the host shop's Items and Prices, and PlaySequence walks the player to the first item or to a
 * waiting spot. Item clicks work in two steps: the first click on a slot selects it and runs the
 * player there, and a second click on the same slot tries the purchase. The exit sign runs the
 * player back to the start and ends the sequence.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

using I2.Loc;

public class ShopEvent : EventSequence
{
	Shop _hostShop;

	ShopLootView[] _lootViews;
	Vector2[] _optionPosTargets;
	Vector2 _playerWait;
	Coroutine _playerOptionCoroutine = null;

	Image _selectedItemIcon;
	Text _selectedItemName;
	Text _selectedItemDescription;
	Text _titleText;

	GameObject _selectorArrow;

	int _selectedIndex = -1;

	protected override void Awake()
	{
		base.Awake ();
		
		// Slots are matched to Items and Prices by their index in child order.
		_lootViews = this.GetComponentsInChildren<ShopLootView>();

		DataBinding stats = GetComponentInChildren<DataBinding> ();
		stats.Source = _player;

		Transform hud = transform.Find("HUD").Find("BottomRow");

		Transform selectedItem = hud.Find ("Right");
		_selectedItemIcon = selectedItem.Find ("Selected Item Icon").GetComponent<Image> ();
		Text[] selectedItemText = selectedItem.GetComponentsInChildren<Text> ();
		// Relies on the name text coming before the description in child order.
		_selectedItemName = selectedItemText [0];
		_selectedItemDescription = selectedItemText [1];

		Transform playerStats = hud.Find ("Left");
		DataBinding.SetSourceInChildren (playerStats, _player);

		_titleText = GameObject.Find ("ShopTitleText").GetComponent<Text> ();
	}

	protected override void Initialize()
	{
		base.Initialize ();

		Vector3[] corners = new Vector3[4];

		// Bottom-left corner of PlayerWait, where the player stands when the shop has no first
		// item.
		RectTransform rt = _letterbox.Find ("PlayerWait") as RectTransform;
		rt.GetWorldCorners (corners);
		_playerWait = corners[0];

		_optionPosTargets = new Vector2[3];
		for(int i=0; i<_lootViews.Length; i++)
		{
			rt = _lootViews [i].transform as RectTransform;

			rt.GetWorldCorners (corners);
			// Standing spot for each slot: its bottom-left world corner offset by (-1, 0.8).
			_optionPosTargets[i] = (Vector2)corners[0] + new Vector2(-1, 0.8f);
		}
	}

	public override void StartSequence(IActionable source)
	{
		base.StartSequence (source);

		_hostShop = _source as Shop;

		_titleText.text = _hostShop.GetTypeName();

		for(int i=0; i<_lootViews.Length; i++)
		{
			// Slots past the item count or holding a null item are cleared and hidden.
			if (i < _hostShop.Items.Count && _hostShop.Items [i] != null) {
				
				_lootViews [i].gameObject.SetActive (true);

				_lootViews [i].Loot = _hostShop.Items [i];
				_lootViews [i].Price = _hostShop.Prices [i];

			} else {
				_lootViews [i].Loot = null;
				_lootViews [i].Price = null;
				_lootViews [i].gameObject.SetActive (false);
			}

			_lootViews [i].Highlighted = false;

			// Trader shops label the action as selling, others as buying.
			if (_hostShop.type == NodeType.TraderShop)
			{
				_lootViews [i].ActionText = ScriptLocalization.Get ("Sell Item");
			}
			else
			{
				_lootViews [i].ActionText = ScriptLocalization.Get ("Buy Item");
			}
		}

		_selectedItemIcon.enabled = false;
		_selectedItemName.text = string.Empty;
		_selectedItemDescription.text = string.Empty;

		_player.ReportPropertyValues ();
	}

	public override void PlaySequence()
	{
		_player.transform.position = _playerStart;

		// With a first item the player is auto-selected onto slot 0; OnItemClicked acts because
		// DoOpen sets _interactable before calling this.
		if (_hostShop.Items.Count > 0 && _hostShop.Items [0] != null)
		{
			_player.transform.position = _playerStart;
			OnItemClicked (0);
		}
		else
		{
			RunPlayer (_playerStart, _playerWait, 16);
		}
	}

	public void OnExitSignClicked()
	{
		if (_interactable)
		{
			SoundEffectsController.PlayRandomFootStepSound ();

			// Clearing the selection makes the next item click select rather than buy.
			_selectedIndex = -1;

			// Only one player-option coroutine runs at a time; a new click replaces the previous
			// walk or purchase.
			if (_playerOptionCoroutine != null)
				StopCoroutine (_playerOptionCoroutine);
			
			_playerOptionCoroutine = StartCoroutine (DoPlayerExit ());
		}
	}

	protected override void CleanUp()
	{
		base.CleanUp ();

		_selectedIndex = -1;
	}

	IEnumerator DoPlayerExit()
	{
		for(int i=0; i<_lootViews.Length; i++)
		{
			_lootViews [i].Highlighted = false;
		}

		// Runs from the current spot back to _playerStart before closing.
		yield return RunPlayer (_playerStart, 16.0f);

		EndSequence ();

	}

	public void OnItemClicked(int index)
	{
		if (_interactable && _lootViews[index].Loot != null)
		{
			SoundEffectsController.PlayRandomFootStepSound ();

			if (_playerOptionCoroutine != null)
				StopCoroutine (_playerOptionCoroutine);

			_playerOptionCoroutine = StartCoroutine (DoPlayerOption (index));
		}
	}

	IEnumerator DoPlayerOption(int index)
	{
		// A click on a new slot selects it and walks there; a click on the already selected slot
		// attempts the purchase.
		if (index != _selectedIndex) 
		{
			// Unhighlights the previous slot; -1 means nothing is selected.
			if (_selectedIndex >= 0 && _selectedIndex <= 2)
			{
				_lootViews [_selectedIndex].Highlighted = false;
			}
			
			_selectedIndex = index;

			_lootViews [_selectedIndex].Highlighted = true;

			_selectedItemIcon.enabled = true;
			_selectedItemIcon.sprite = _lootViews [index].Loot.WorldIcon;
			_selectedItemName.text = _lootViews[index].Loot.GetName();
			_selectedItemDescription.text = _lootViews[index].Loot.GetDescription();

			yield return RunPlayer(_optionPosTargets [index], 8.0f);

			_player.FacingLeft = false;
		}
		else
		{
			// Snaps onto the slot in case the walk was cut off by a replaced coroutine.
			_player.Moving = false;

			_player.transform.position = _optionPosTargets [index];

			bool canPayPrice = _player.HasLoot (_lootViews [index].Price);
			// A purchase needs both the price in the player's loot and a free loot slot for the
			// item.
			bool canTakeLoot = _player.GetAvailableLootIndex (_lootViews [index].Loot) >= 0;

			if (canPayPrice && canTakeLoot)
			{
				// Input is blocked while the slot is emptied and the callout plays, then reopened.
				_interactable = false;

				_player.RemoveLoot (_lootViews [index].Price);
				_player.PlayVictory ();

				_lootViews [index].Highlighted = false;
				_lootViews [index].Loot = null;
				_lootViews [index].Price = null;

				_selectedItemIcon.enabled = false;
				_selectedItemName.text = string.Empty;
				_selectedItemDescription.text = string.Empty;

				yield return GameManager.Instance.HudCalloutHost.GiveToPlayer(_hostShop.Items [index], null);

				// Clearing the shop's item keeps the slot empty if the shop is opened again.
				_hostShop.Items [index] = null;

				_interactable = true;
			}
			else if (!canPayPrice)
			{
				// The price is read as a StatBonus to put its value into the message.
				GameManager.Instance.Toaster.Show (ScriptLocalization.Get ("Not Enough Money"), string.Format (ScriptLocalization.Get ("Not Enough Money Message"), _player.Money, (_lootViews [index].Price as StatBonus).Value, LootFactory.GetIcon(StatBonusType.Money), (_lootViews [index].Price as StatBonus).Value.ToString ()), null, string.Empty, false);
			}
			else
			{
				GameManager.Instance.Toaster.Show (ScriptLocalization.Get ("Hands Full"), ScriptLocalization.Get ("Hands Full Message"), null, string.Empty, false);
			}

		}
	}

	public override void DoSelectedAction()
	{
		// Repeats a click on the selected slot, which takes the purchase path.
		if(_selectedIndex != -1)
			OnItemClicked (_selectedIndex);
	}
}
