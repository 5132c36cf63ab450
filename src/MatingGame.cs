/*
 * Runs a card-flipping round that rewards breeding two parents. SetCardLoot builds and shuffles a
 * deck of stat, money and trait loot, deals it onto the child FlipCards and sets how many cards
 * get their type revealed. The cards' events drive shared counters: each started flip spends one
 * of FlipsRemaining. Once no flips remain and every flip and reveal has finished, each flipped
 * card's callout moves to CalloutTarget. As callouts arrive, non-trait loot goes straight to the
 * player and trait equipment is stacked, then offered one at a time with time paused before the
 * panel closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MatingGame : MonoBehaviour {

	/// <summary>
	/// Collected from children in Awake; SetCardLoot deals one deck entry to each, and its deck
	/// always holds 21 entries.
	/// </summary>
	FlipCard[] Cards;
	Text _flipsRemainingText;
	Text _rareCardsFoundText;
	Text _traitCardsFoundText;

	/// <summary>
	/// Kept at 18 or below by the FlipsRemaining setter.
	/// </summary>
	int _flipsRemaining;
	int _rareCardsFound, _rareCardsTotal;
	int _traitCardsFound, _traitCardsTotal;

	/// <summary>
	/// Trait equipment held back until every callout has arrived, then offered by
	/// DeliverPendingTraits.
	/// </summary>
	Stack<Equipment> _pendingTraits;
	Transform _calloutTarget;

	/// <summary>
	/// Counts flips and type reveals still animating; the round can only end when it is 0.
	/// </summary>
	int _cardsFlipping;
	/// <summary>
	/// Flipped cards whose callout has not yet reached CalloutTarget.
	/// </summary>
	int _calloutsMoving;

	Coroutine _autoFlipCoroutine;

    /// <summary>
    /// How many cards DoAllRevealType reveals; summed from both parents' equipment and capped at
    /// 18.
    /// </summary>
    int _revealTypeCount;

	public SlidingPanel SlidingPanel { get; private set; }
	public int FlipsRemaining {
		get {
			return _flipsRemaining;
		}
		set {
			// The label is only rewritten on a change. Values above 18 are stored as 18, so
			// assigning 20 shows 18.
			if(_flipsRemaining != value) {
				_flipsRemaining = value;
				if(_flipsRemaining > 18) {
					_flipsRemaining = 18;
				}
				_flipsRemainingText.text = _flipsRemaining + " " + I2.Loc.ScriptLocalization.Get("Flips");
			}
		}
	}

	public int RareCardsFound {
		get {
			return _rareCardsFound;
		}
		set {
			// Always rewrites the label, even if unchanged, so a new total can be shown by
			// assigning the current value.
			_rareCardsFound = value;
			_rareCardsFoundText.text = _rareCardsFound + " / " + _rareCardsTotal + " " + I2.Loc.ScriptLocalization.Get("Rare");
		}
	}

	public int TraitCardsFound {
		get {
			return _traitCardsFound;
		}
		set {
			_traitCardsFound = value;
			_traitCardsFoundText.text = _traitCardsFound + " / " + _traitCardsTotal + " " + I2.Loc.ScriptLocalization.Get("Traits");
		}
	}

	public Transform CalloutTarget {
		get {
			return _calloutTarget;
		}
		set {
			_calloutTarget = value;
		}
	}

	public bool BlockMoney { get; set; }

	/// <summary>
	/// Subscribes to every card's events once here, so the counters rely on each card firing its
	/// start and complete events in pairs.
	/// </summary>
	void Awake() {
		Transform statPanel = transform.Find("StatPanel");
		_flipsRemainingText = statPanel.Find("Flips Remaining Text").GetComponent<Text>();
		_rareCardsFoundText = statPanel.Find("RareCardsFoundText").GetComponent<Text>();
		_traitCardsFoundText = statPanel.Find("TraitCardsFoundText").GetComponent<Text>();
		SlidingPanel = GetComponent<SlidingPanel>();
		Cards = transform.GetComponentsInChildren<FlipCard>();
		for(int i = 0; i < Cards.Length; i++) {
			Cards[i].FlipStarted += OnFlipStarted;
			Cards[i].FlipComplete += OnFlipComplete;
			Cards[i].CalloutMoveComplete += OnCalloutMoveComplete;
			Cards[i].RevealTypeStarted += OnRevealTypeStarted;
			Cards[i].RevealTypeComplete += OnRevealTypeComplete;
		}
		BlockMoney = false;
		_pendingTraits = new Stack<Equipment>();
	}

	/// <summary>
	/// Builds exactly 21 entries whatever the branches: 4 inheritable traits, 5 fixed stat cards, 2
	/// town cards, 4 parent-trait cards, 3 fixed bonuses and 3 money or substitute cards.
	/// </summary>
	public void SetCardLoot(Town town, Character parent1, Character parent2) {
		List<Loot> lootDeck = new List<Loot>(Cards.Length);
	
		// Fields are reset directly, without the setters; the labels are redrawn once the totals
		// are known.
		_rareCardsFound = 0;
		_rareCardsTotal = 0;
		_traitCardsFound = 0;
		_traitCardsTotal = 0;

		bool hasGreedyTrait = false;

        _revealTypeCount = 0;
        
        // Always add:
		lootDeck.Add(CheckTraitInheritable(parent1.Trait1, StrBonusSmall(parent1.Strength)));
		lootDeck.Add(CheckTraitInheritable(parent1.Trait2, StrBonusSmall(parent1.Strength)));
		lootDeck.Add(CheckTraitInheritable(parent2.Trait1, LifeBonusSmall()));
		lootDeck.Add(CheckTraitInheritable(parent2.Trait2, LifeBonusSmall()));
		// Greedy on either parent takes money out of the deck, both here and in basic card draws.
		hasGreedyTrait = parent1.HasEquipment(EquipmentType.Greedy) || parent2.HasEquipment(EquipmentType.Greedy);

		lootDeck.Add(LifeBonusSmall());
		lootDeck.Add(LifeBonusSmall());
		lootDeck.Add(StrBonusSmall(parent1.Strength));
		lootDeck.Add(StrBonusMedium(parent1.Strength));
		lootDeck.Add(StrBonusLarge(parent1.Strength));

		Loot townTraitLoot = null;
		// Random.Range with ints excludes the upper bound, so from generation 7 outside the
		// tutorial there is a 1 in 18 chance of Golden replacing the town trait.
		if(town.Level >= 1) {
			townTraitLoot = town.TownType.Traits[Random.Range(0, town.TownType.Traits.Length)];
			if(GameManager.Instance.CurrentGeneration >= 7 && !GameControl.Instance.Tutorial) 
			{
				if(Random.Range(0, 18) == 1) 
				{
					Debug.Log("Creating Golden Trait, lucky");
					townTraitLoot = LootFactory.Create(EquipmentType.Golden);
				}
			}
		}
		if(townTraitLoot == null || GameControl.Instance.Tutorial) {
			townTraitLoot = StrBonusSmall(parent1.Strength);
		}
		lootDeck.Add(townTraitLoot);

		// Below level 2 the variable keeps the previous card's value, so only a level 0 town
		// (still null) or the tutorial gets the small damage card here.
		if(town.Level >= 2) {
			townTraitLoot = town.TownType.Traits[Random.Range(0, town.TownType.Traits.Length)];
		}
		if(townTraitLoot == null || GameControl.Instance.Tutorial) {
			townTraitLoot = DmgBonusSmall();
		}
		lootDeck.Add(townTraitLoot);

		// Parent 1
		lootDeck.Add(GetLootFromTrait(parent1.Trait1, hasGreedyTrait, parent1));
		lootDeck.Add(GetLootFromTrait(parent1.Trait2, hasGreedyTrait, parent1));
		// Parent 2
		lootDeck.Add(GetLootFromTrait(parent2.Trait1, hasGreedyTrait, parent2));
		lootDeck.Add(GetLootFromTrait(parent2.Trait2, hasGreedyTrait, parent2));

		lootDeck.Add(LifeBonusLarge());
		lootDeck.Add(LifeBonusMedium());
		lootDeck.Add(DmgBonusLarge());

		// Greedy parents or BlockMoney swap the three money cards for strength and lifespan,
		// keeping the deck at 21.
		if(hasGreedyTrait || BlockMoney) {
			lootDeck.Add(StrBonusSmall(parent1.Strength));
			lootDeck.Add(LifeBonusSmall());
			lootDeck.Add(LifeBonusSmall());
		} else {
			lootDeck.Add(MoneyBonusMedium());
			lootDeck.Add(MoneyBonusLarge());
			lootDeck.Add(MoneyBonusSmall());
		}

		// Shuffle
		for(int i = 0; i < lootDeck.Count; i++) {
			Loot temp = lootDeck[i];
			int randomIndex = Random.Range(0, lootDeck.Count);
			lootDeck[i] = lootDeck[randomIndex];
			lootDeck[randomIndex] = temp;
		}
		// A size mismatch is only logged; dealing still runs over Cards.Length.
		if(Cards.Length != lootDeck.Count) {
			Debug.LogWarning("Cards.Length != lootDeck.Count");
		}

		// Totals count what was actually dealt, so the "x / y" labels match the board.
		for(int i = 0; i < Cards.Length; i++) {
			Cards[i].Loot = lootDeck[i];
			if(Cards[i].IsLootTrait()) {
				_traitCardsTotal++;
			}
			if(Cards[i].IsLootRare()) {
				_rareCardsTotal++;
			}
		}

		RareCardsFound = _rareCardsFound;
		TraitCardsFound = _traitCardsFound;

      
        // Check trait cards:
        for (int t= 0; t < parent1.Equipment.Length; t++)
        {
            if (parent1.Equipment[t])
            {
                if (parent1.Equipment[t].Type == EquipmentType.Seer)
                {
                    _revealTypeCount += 4;
                }
                else if (parent1.Equipment[t].Type == EquipmentType.Professor)
                {
                    _revealTypeCount += 10;
                }
                else if (parent1.Equipment[t].Type == EquipmentType.RichBlood)
                {
                    _revealTypeCount += 1;
                }
                else if (parent1.Equipment[t].Type == EquipmentType.StrongBlood)
                {
                    _revealTypeCount += 1;
                }
                else if (parent1.Equipment[t].Type == EquipmentType.LifeBlood)
                {
                    _revealTypeCount += 1;
                }
            }
        }
        for (int t = 0; t < parent2.Equipment.Length; t++)
        {
            if (parent2.Equipment[t])
            {
                if (parent2.Equipment[t].Type == EquipmentType.Seer)
                {
                    _revealTypeCount += 4;
                }
                else if (parent2.Equipment[t].Type == EquipmentType.Professor)
                {
                    _revealTypeCount += 10;
                }
                else if (parent2.Equipment[t].Type == EquipmentType.RichBlood)
                {
                    _revealTypeCount += 1;
                }
                else if (parent2.Equipment[t].Type == EquipmentType.StrongBlood)
                {
                    _revealTypeCount += 1;
                }
                else if (parent2.Equipment[t].Type == EquipmentType.LifeBlood)
                {
                    _revealTypeCount += 1;
                }
            }
        }
        if(_revealTypeCount > 18)
        {
            _revealTypeCount = 18;
        }
    }

    	
	/// <summary>
	/// Returns a large card for a Blood trait and otherwise a random basic card, so the result is
	/// never null.
	/// </summary>
	Loot GetLootFromTrait(Equipment trait, bool hasGreedyTrait, Character parentCharacter) {
		Loot lootTrait = null;
		if(trait != null) {
			switch(trait.Type) {
                case EquipmentType.StrongBlood:
                    lootTrait = StrBonusLarge(parentCharacter.Strength);
                    break;
                case EquipmentType.RichBlood:
                    lootTrait = MoneyBonusLarge();
                    break;
                case EquipmentType.LifeBlood:
                    lootTrait = LifeBonusLarge();
                    break;
                default:
                    break;
            }
		}
		if(lootTrait == null) {
			lootTrait = GetBasicCardLoot(hasGreedyTrait, parentCharacter);
		}
		return lootTrait;
	}


	/// <summary>
	/// Undoes the gray tint set at round end and resets every card for a new round.
	/// </summary>
	void OnEnable() {
		GameObject.Find("FlipBoard").GetComponent<Image>().color = Color.white;
		GameObject.Find("StatPanel").GetComponent<Image>().color = Color.white;

		for(int i = 0; i < Cards.Length; i++) {
			Cards[i].Reset();
		}
	}

	void OnDisable() {
		// BlockMoney lasts only one showing, so it must be set again before SetCardLoot on each
		// opening.
		BlockMoney = false;
	}


	Loot CheckTraitInheritable(Equipment trait, Loot fallback) {
		if(trait != null && !GameControl.Instance.Tutorial) {
			// && binds tighter than ||, so Chosen and Golden are inheritable only while the
			// player's host area is a VolcanoWorldArea; other traits always are, outside the
			// tutorial.
			if(trait.Type != EquipmentType.Chosen && trait.Type != EquipmentType.Golden || GameManager.Instance.Player.HostWorldArea is VolcanoWorldArea) {
				fallback = LootFactory.Create(trait.Type);
			}
		}
		return fallback;
	}

	/// <summary>
	/// Strength tiers: below 40 base, 40 to 99 +1, 100 and up +2. Small gives 1/2/3, medium 3/4/5
	/// and large 7/9/11; for example, strength 120 makes a small card worth 3.
	/// </summary>
	Loot StrBonusSmall(int parentStrength) {
		int bonus = 1;
		if (parentStrength >= 40 && parentStrength < 100)
		{
			bonus += 1;
		}
		else if (parentStrength >= 100)
		{
			bonus += 2;
		}

		return LootFactory.Create(StatBonusType.Strength, bonus);
	}

	Loot StrBonusMedium(int parentStrength) {
		int bonus = 3;
		if (parentStrength >= 40 && parentStrength < 100)
		{
			bonus += 1;
		}
		else if (parentStrength >= 100)
		{
			bonus += 2;
		}

		return LootFactory.Create(StatBonusType.Strength, bonus);
	}

	Loot StrBonusLarge(int parentStrength) {
		int bonus = 7;
		if (parentStrength >= 40 && parentStrength < 100)
		{
			bonus += 2;
		}
		else if (parentStrength >= 100)
		{
			bonus += 4;
		}

		return LootFactory.Create(StatBonusType.Strength, bonus);
	}

	Loot MoneyBonusSmall() {
		return LootFactory.Create (StatBonusType.Money, 200);
	}

	Loot MoneyBonusMedium() {
		return LootFactory.Create (StatBonusType.Money, 600);
	}

	Loot MoneyBonusLarge() {
		return LootFactory.Create (StatBonusType.Money, 1200);
	}

	/// <summary>
	/// Lifespan tiers by generation: below 10, 10 to 19, and 20 and up. Small gives 1/2/3, medium
	/// 5/6/7 and large 10/12/13.
	/// </summary>
	Loot LifeBonusSmall() {
		int bonus = 1;
		if (GameManager.Instance.CurrentGeneration >= 10 && GameManager.Instance.CurrentGeneration < 20)
		{
			bonus += 1;
		}
		else if (GameManager.Instance.CurrentGeneration >= 20)
		{
			bonus += 2;
		}

		return LootFactory.Create(StatBonusType.Lifespan, bonus);
	}

	Loot LifeBonusMedium() {
		int bonus = 5;
		if (GameManager.Instance.CurrentGeneration >= 10 && GameManager.Instance.CurrentGeneration < 20)
		{
			bonus += 1;
		}
		else if (GameManager.Instance.CurrentGeneration >= 20)
		{
			bonus += 2;
		}

		return LootFactory.Create(StatBonusType.Lifespan, bonus);
	}
	Loot LifeBonusLarge() {
		int bonus = 10;
		if (GameManager.Instance.CurrentGeneration >= 10 && GameManager.Instance.CurrentGeneration < 20)
		{
			bonus += 2;
		}
		else if (GameManager.Instance.CurrentGeneration >= 20)
		{
			bonus += 3;
		}

		return LootFactory.Create(StatBonusType.Lifespan, bonus);
	}

	Loot DmgBonusSmall() {
		return LootFactory.Create(StatBonusType.Damage, 1);
	}

	Loot DmgBonusLarge() {
		return LootFactory.Create(StatBonusType.Damage, 2);
	}

	/// <summary>
	/// Greedy draws only 0 to 2, so it never gives damage, and case 2 turns into lifespan: two in
	/// three life and one in three strength. With only BlockMoney, damage stays possible.
	/// </summary>
	public Loot GetBasicCardLoot(bool hasGreedyTrait, Character parentCharacter) {
		Loot cardStat = null;

		int randomChance = 0;
		if(hasGreedyTrait) {
			randomChance = Random.Range(0,3);
		} else {
			randomChance = Random.Range(0,4);
		}

		switch(randomChance) {
		case 0: // Life Bonus Small
			cardStat = LifeBonusSmall();
			break;
		case 1: // Str Bonus Small 
			cardStat = StrBonusSmall(parentCharacter.Strength);
			break;
		case 2: // Money Bonus Small
			if (hasGreedyTrait || BlockMoney) {
				cardStat = LifeBonusSmall();
			} else {
				cardStat = MoneyBonusSmall ();
			}
			break;
		case 3: // Damage Bonus Small
			cardStat = DmgBonusSmall();
			break;
		default:
			break;
		}

		return cardStat;
	}

	public void OnAutoFlipClicked() {
		// Only one auto-flip runs at a time; the field is cleared when the coroutine finishes.
		if(_autoFlipCoroutine == null) {
			_autoFlipCoroutine = StartCoroutine(DoAutoFlip());
		}
	}

	IEnumerator DoAutoFlip() {
		// Locks manual clicks, then clicks a random unflipped card every 0.1 seconds. The loop
		// ends when FlipsRemaining reaches 0, which OnFlipStarted lowers once per started flip.
		for(int i = 0; i < Cards.Length; i++) {
			Cards[i].Interactable = false;
		}

		List<FlipCard> UnflippedCards = new List<FlipCard>();
		for(int i = 0; i < Cards.Length; i++) {
			if(!Cards[i].IsFlipped) {
				UnflippedCards.Add(Cards[i]);
			}
		}

		while(FlipsRemaining > 0) {
			yield return new WaitForSeconds(0.1f);
			int randomIndex = Random.Range(0, UnflippedCards.Count);
			FlipCard randomCard = UnflippedCards[randomIndex];
			UnflippedCards.RemoveAt(randomIndex);
			randomCard.OnClicked();
		}

		_autoFlipCoroutine = null;
	}

    /// <summary>
    /// Reveals distinct random cards, flipped ones included. The cap of 18 keeps the count within
    /// the board when there are at least 18 cards.
    /// </summary>
    public void DoAllRevealType() {
        if(_revealTypeCount > 0)
        { 
            int revealsLeft = _revealTypeCount;

            List<FlipCard> unrevealedCards = new List<FlipCard>();
            for (int i = 0; i < Cards.Length; i++)
            {
                unrevealedCards.Add(Cards[i]);
            }


            while (revealsLeft > 0)
            {
                int randomIndex = Random.Range(0, unrevealedCards.Count);
                FlipCard card = unrevealedCards[randomIndex];
                unrevealedCards.RemoveAt(randomIndex);
                card.RevealType();
                revealsLeft--;
            }

        }   
    }

	void OnFlipStarted(FlipCard card) {
		// On the last flip every card is locked at once; the round still waits in CheckRoundEnd
		// for the animation to finish.
		FlipsRemaining--;
		_cardsFlipping++;
		if(FlipsRemaining == 0) {
			for(int i = 0; i < Cards.Length; i++) {
				Cards[i].Interactable = false;
			}
		}
	}

	void OnFlipComplete(FlipCard card) {
		_cardsFlipping--;
		if(card.IsLootTrait()) {
			TraitCardsFound++;
		}
		if(card.IsLootRare()) {
			RareCardsFound++;
		}

		// Self-assignment forces both labels to redraw even when neither count changed.
		TraitCardsFound = TraitCardsFound;
		RareCardsFound = RareCardsFound;
		CheckRoundEnd();
	}

	void CheckRoundEnd() {
		// Callouts fly out only after the last flip and every reveal have finished. Reveals share
		// _cardsFlipping for exactly this reason, and the last of them to finish runs this check.
		if(FlipsRemaining == 0 && _cardsFlipping == 0) {
			GameObject.Find("FlipBoard").GetComponent<Image>().color = Color.gray;
			GameObject.Find("StatPanel").GetComponent<Image>().color = Color.gray;
			// Counts only flipped cards; each one reports back through OnCalloutMoveComplete.
			_calloutsMoving = 0;
			for(int i = 0; i < Cards.Length; i++) {
				if(Cards[i].IsFlipped) {
					_calloutsMoving++;
					Cards[i].MoveCalloutTo(_calloutTarget);
				}
			}
		}
	}

	void OnRevealTypeStarted(FlipCard card) {
		// The reveal coroutine runs on this component and is counted with flips so that the round
		// cannot end mid-reveal.
		_cardsFlipping++;
		StartCoroutine(card.DoRevealType());
	}
    
	void OnRevealTypeComplete(FlipCard card) {
		_cardsFlipping--;
		// A reveal that finishes after the last flip runs the round-end check itself.
		CheckRoundEnd();
	}

	void OnCalloutMoveComplete(FlipCard card) {
		Player player = GameManager.Instance.Player;
		Equipment equipment = card.Loot as Equipment;
		// Non-trait loot is applied on arrival; traits wait so that replacement choices come after
		// all stat changes.
		if(equipment != null && equipment.IsTrait) {
			_pendingTraits.Push(equipment);
		} else {
            player.ReceiveLoot(card.Loot);
		}
		_calloutsMoving--;
		if(_calloutsMoving == 0) {
			StartCoroutine(DeliverPendingTraits());
		}
	}

	/// <summary>
	/// timeScale 0 pauses scaled time while the player picks. The stack offers the last-arrived
	/// trait first and waits on each choice before the next, then restores time and closes the
	/// panel.
	/// </summary>
	IEnumerator DeliverPendingTraits() {
		Time.timeScale = 0f;
		while(_pendingTraits.Count > 0) {
			Equipment topTrait = _pendingTraits.Pop();
			yield return GameManager.Instance.Player.ChooseTraitToReplace(topTrait);
		}
		Time.timeScale = 1f;
		SlidingPanel.Open = false;
	}
}
