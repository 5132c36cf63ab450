/*
 * A map node whose type, culture, level and mate limit are recomputed from the town improvements
 * around it, and which keeps up to three mates, an owner hero and a tribute producer.
 * RefreshTownType counts neighbors, chooses a special or tier TownType (the setter swaps sprite
 * and tribute), stores the counts RefreshMates needs, then calls RefreshMates to fill or trim the
 * mate slots. Each year tick respawns a missing owner 16 years after its death, expires old mates,
 * refills them and queues an action when the type changed. Awake must run before Initialize, since
 * it creates Mates and finds the LootProducer used there.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/** Class: Town
  * The area where the player can find CHILDREN heroes as well as TOWN IMPROVEMENTS 
  * with various effects. 
  */
public class Town : Node {
	/// <summary>
	/// Instantiated once in Start; its Callout shows Mates.Count above the town.
	/// </summary>
	public GameObject MateCountCalloutPrefab;

	protected Player _player;
	private EventView _eventView;
	private Character _owner;
	/// <summary>
	/// Year the last non-player owner died. Starting at int.MinValue makes the first year tick
	/// without an owner spawn one, since any year is at least int.MinValue + 16.
	/// </summary>
	private int _ownerDeathYear;
    /// <summary>
    /// Number of mate slots, out of at most three, that RefreshMates keeps filled; set by
    /// RefreshTownType.
    /// </summary>
    protected int _mateCountLimit;
	/// <summary>
	/// Mates in slots below _tavernCount are rare and expire after 5 years instead of 20;
	/// _museumCount multiplies idol quest fame.
	/// </summary>
	private int _tavernCount, _museumCount;
	private bool _hasWonder;
	/// <summary>
	/// Raised by RefreshMates only when the list length differs from its length before that call.
	/// </summary>
	public Action<int> MateCountChanged;
	protected Callout _mateCountCallout;
	protected bool _haunted;
	protected Color _hairColor, _skinColor;
	protected TownType _townType;
	protected LootProducer _tributeProducer;
	/// <summary>
	/// Set when RefreshTownType picks a special type different from the current one; while set,
	/// each year tick queues DoAction, which clears it.
	/// </summary>
	private bool _townTransformEvent;
	
	public event System.Action<TownType> TownTypeChanged;
	
	/// <summary>
	/// Moving the Died subscription from the old owner to the new one means only the current
	/// owner's death reaches OnOwnerDied; assigning the same owner does nothing.
	/// </summary>
	public Character Owner {
		get { return _owner; }
		set {
			if (_owner != value) {
				if (_owner != null) {
					_owner.Died -= OnOwnerDied;
				}
				_owner = value;
				if (_owner != null) {
					_owner.Died += OnOwnerDied;
				}
			}
		}
	}
	public int Value { get; set; }
    public int Population { get; set; }
    public TownCulture Culture { get; private set; }
    public int Level { get; private set; }
    public List<Hero> Mates { get; set; }
    public bool HasMonument { get; private set; }
	public int MatingFameBonus { get; private set; }
	public int BonusCardFlips { get; private set; }
	/// <summary>
	/// The setter always recomputes the type, and RefreshTownType clears _haunted again when a
	/// Cathedral is adjacent, so setting true does not stick there.
	/// </summary>
	public bool Haunted {
		get { return _haunted; }
		set {
			_haunted = value;
			RefreshTownType();
		}
	}
	/// <summary>
	/// Null and unchanged values are ignored. A new type swaps the sprite and reconfigures the
	/// tribute producer with one randomly picked tribute.
	/// </summary>
	public TownType TownType {
		get { return _townType; }
		protected set {
			if (_townType != value && value != null) {
				_townType = value;
				Renderer.sprite = _townType.WoldSprite;
				// Delay is zeroed first; only a usable tribute sets a real spawn delay.
				_tributeProducer.SpawnDelay = 0;
				if (_townType.Tributes != null && _townType.Tributes.Length > 0) {
					Loot tribute = _townType.Tributes[UnityEngine.Random.Range(0, _townType.Tributes.Length)];
					if (tribute != null) {
						// Instantiate makes a copy, so overriding the StatBonus value leaves the
						// TownType's own tribute asset unchanged.
						Loot tributeCopy = UnityEngine.Object.Instantiate(tribute);
						StatBonus bonus = tributeCopy as StatBonus;
						if (bonus != null) {
							bonus.Value = _townType.StatBonusValue;
						}
						_tributeProducer.Loot = tributeCopy;
						_tributeProducer.SpawnDelay = _townType.SpawnDelay;
					}
				} else {
					_tributeProducer.Loot = null;
				}
				Scaler.Pulse();
				
				if (TownTypeChanged != null) {
					TownTypeChanged(_townType);
				}
			}
		}
	}

	// Initialization
	protected override void Awake() {
        // Mates and the LootProducer must exist before Initialize runs RefreshTownType, which uses
        // both.
        base.Awake();
        Mates = new List<Hero>();
		_tributeProducer = GetComponent<LootProducer>();
		GameManager gameManager = GameManager.Instance;
		_player = gameManager.Player;
		_eventView = gameManager.EventView;
		// Colors are rolled once per town and given to its spawned owners and non-rare mates;
		// SaveObjects stores them.
		_skinColor = CharacterFactory.RandomSkinColor();
		_hairColor = CharacterFactory.RandomHairColor();
        gameManager.YearChanged += OnYearChanged;
		_ownerDeathYear = int.MinValue;
	}

	protected override void OnDestroy() {
		GameManager.Instance.YearChanged -= OnYearChanged;
		base.OnDestroy();
	}

	/// <summary>
	/// Before Start has created the callout, this and OnDisable do nothing; afterwards the callout
	/// follows the town's active state.
	/// </summary>
	private void OnEnable() {
        RefreshMateCountCallout();
    }

    public override void Initialize() {
        RefreshTownType();
	    base.Initialize();
    }

    protected override void Start() {
        base.Start();
	    CalloutHost host = GameManager.Instance.WorldCalloutHost;
	    // The callout is created here, so refreshes made earlier, including those from Initialize,
	    // skip it.
	    _mateCountCallout = Instantiate(MateCountCalloutPrefab).GetComponent<Callout>();
	    host.Add(_mateCountCallout);
        RefreshMateCountCallout();
    }

    private void OnDisable() {
        RefreshMateCountCallout();
    }

	// Event Handlers
	private void OnOwnerDied(Character owner) {
		// A player owner's death is ignored, so the town keeps that owner. Any other owner's death
		// records the year and clears Owner, starting the 16-year respawn wait.
		if (!(owner is Player)) {
			_ownerDeathYear = GameManager.Instance.CurrentYear;
			Owner = null;
		}
	}

	public virtual void SpawnHero() {
        // New owner hero in the town's colors, with a 40% chance of carrying the current tribute
        // loot.
        Hero hero = CharacterFactory.CreateHero(CharacterType.All, true);
		hero.HairColor = _hairColor;
		hero.Rig.SkinColor = _skinColor;
		Owner = hero;
		if (UnityEngine.Random.value < 0.4f) {
			hero.ReceiveLoot(_tributeProducer.Loot);
		}

		int itemCount = 0;
		// Difficulty above 1 gives 1 or 2 items (Range's int maximum is exclusive); otherwise a
		// 1-in-4 roll gives one item.
		if (HostWorldArea.Difficulty > 1) {
			itemCount = UnityEngine.Random.Range(1, 3);
		} else if (UnityEngine.Random.Range(0, 4) == 1) {
			itemCount = 1;
		}
		bool useRandomItemTable = false;
		Equipment itemLoot = null;

		for (int i = 0; i < itemCount; ++i) {
			itemLoot = null;
			useRandomItemTable = false;
			// A 1-in-7 roll draws from the random trait table; otherwise a trait comes from the
			// town type, or null when it has none.
			if (UnityEngine.Random.Range(0, 7) == 4) {
				useRandomItemTable = true;
			}
			if (useRandomItemTable) {
				int forceTier = 0;
				// Tier 1 with a 1-in-10 chance, of which 1 in 15 becomes tier 2 or 3, so 1 in 150
				// overall.
				if (UnityEngine.Random.Range(0, 10) == 2) {
					forceTier = 1;
					if (UnityEngine.Random.Range(0, 15) == 1) {
						forceTier = UnityEngine.Random.Range(2, 4);
					}
				}
				itemLoot = LootFactory.RandomTrait(forceTier);
			} else if (_townType.Traits.Length > 0) {
				itemLoot = _townType.Traits[UnityEngine.Random.Range(0, _townType.Traits.Length)];
			}
			hero.ReceiveLoot(itemLoot);
		}
		
		AddCharacter(hero, true, true);
	}

    public override void PlayerEnters() {
        _eventView.StartEvent(EventType.Town, this);
    }

    /// <summary>
    /// True only while the player stands on this town carrying an Idol. The transform branch of
    /// DoAction is reached through AddAction in OnYearChanged instead.
    /// </summary>
    public override bool HasAction() {
	    bool hasIdol = false;
	    if (_player.HostNode == this) {
		    for (int i = 0; i < _player.Equipment.Length; ++i) {
			    if (_player.Equipment[i] != null && _player.Equipment[i].Type == EquipmentType.Idol) {
				    hasIdol = true;
                    break;
			    }
            }
	    }
        return hasIdol;
    }

    public override void DoAction() {
	    // A pending transform takes priority over idol deposits. Kingdom plays a special event;
	    // any other type reports completion at once.
	    if (_townTransformEvent) {
		    _townTransformEvent = false;
		    
			if (TownType.NameKey == "TownType/Kingdom") {
				// Subscribing before DoEvent catches the completion; the return skips
				// ReportActionComplete because OnDiscoveryComplete reports it.
				GameManager.Instance.SpecialEventManager.ActionComplete += OnDiscoveryComplete;
				GameManager.Instance.SpecialEventManager.DoEvent(SpecialEventManager.SpecialEventType.Kingdom, gameObject);
				return;
			}
		    ReportActionComplete();
		} else {
		    for (int i = 0; i < _player.Equipment.Length; ++i) {
			    if (_player.Equipment[i] != null && _player.Equipment[i].Type == EquipmentType.Idol) {
				    // Every Idol carried is removed and hosted here. Fame reward is FameReward ×
				    // (1 + museums), e.g. 500 with two museums gives 1500.
				    Equipment idol = _player.RemoveEquipment(i);
					idol.HostNode = this;
					if (idol.Quest != null) {
						idol.Quest.CurrentFameReward = idol.Quest.FameReward * (1 + _museumCount);
						idol.Quest.Complete = true;
					}
			    }
            }
			ReportActionComplete();
	    }
    }

	private void OnDiscoveryComplete(IActionable obj) {
		// Unsubscribes at once, so each Kingdom event completes this town's action only once.
		GameManager.Instance.SpecialEventManager.ActionComplete -= OnDiscoveryComplete;
		ReportActionComplete();
	}

    protected virtual void OnYearChanged(int currentYear) {
        if (Owner == null) {
            // E.g. an owner who died in 1200 is replaced on the first tick with year 1216 or
            // later.
            if (currentYear >= _ownerDeathYear + 16) {
                SpawnHero();
            }
        }
	    // While Kingdom the type is rechecked every year so it can fall back; otherwise a player
	    // owner triggers a recheck only at 12000 fame or more.
	    if (Owner != null && Owner is Player) {
		    if (TownType.NameKey == "TownType/Kingdom") {
			    RefreshTownType();
			} else if (Owner.Fame >= 12000) {
				RefreshTownType();
			}
	    }
	    // Slots below the tavern count last 5 years, others 20; e.g. with one tavern, slot 0
	    // started in 1300 expires in 1305, slot 1 in 1320. Expired slots are set to null, not
	    // removed, so RefreshMates refills them in place.
	    for (int i = 0; i < Mates.Count; ++i) {
		    int matingDuration = 20;
		    if (i < _tavernCount) {
				matingDuration = 5;
		    }
		    if (currentYear >= Mates[i].MateStartYear + matingDuration) {
			    if (Mates[i] != null) {
				    Destroy(Mates[i].gameObject);
			    }
			    Mates[i] = null;
		    }
	    }
	    RefreshMates();
	    if (_townTransformEvent) {
			// Queues this town's DoAction so the transform is reported.
			GameManager.Instance.AddAction(this, 0);
	    }
    }

    protected void OnMateDied(Character mate) {
        RefreshMates();
    }

	public override void OnNewGenerationStarted() {
		base.OnNewGenerationStarted();
		// Each new generation discards every mate and rolls a fresh set.
		RefreshMates(true);
	}

	// Mating and Populating Methods
	public virtual void RefreshMates(bool destroyCurrentMates = false) {
	    if (Mates == null) {
		    Mates = new List<Hero>();
	    }
		// Length captured before clearing so the change event compares against the list as it was
		// on entry.
		int mateCount = Mates.Count;
		
		if (destroyCurrentMates) {
			for (int i = 0; i < Mates.Count; ++i) {
				if (Mates[i] != null) {
					Destroy(Mates[i].gameObject);
				}
			}
			Mates.Clear();
		}
		
		List<Hero> deadMates = new List<Hero>();

        // Renew mates
	     for (int i = 0; i < 3; ++i) {
		     if (i < _mateCountLimit) {
			     if (i >= Mates.Count) {
				     // Slots are visited from 0 upward, so one padding null is enough to make
				     // index i valid.
				     Mates.Add(null);
			     }
			     if (Mates[i] == null || Mates[i].Dead) {
				     Mates[i] = CreateMate(i < _tavernCount || _hasWonder);
			     }
		     } else {
			     if (i < Mates.Count && Mates[i] != null) {
				    Destroy(Mates[i].gameObject);
					deadMates.Add(Mates[i]);
			     }
		     }
	     }
	     
		// Remove destroyed mates from the list
		for (int i = 0; i < deadMates.Count; ++i) {
			Mates.Remove(deadMates[i]);
		}
		
		if (mateCount != Mates.Count && MateCountChanged != null) {
			MateCountChanged(Mates.Count);
		}
		
		RefreshMateCountCallout();
    }

    protected virtual Hero CreateMate(bool rare = false) {
		// A 10% roll. A Male player gets a Female mate unless the roll hits; a Female player gets
		// a Female mate only when it hits; any other player gender gets Male.
		bool oppositeGender = UnityEngine.Random.value < 0.1f;
		Gender mateGender = Gender.Male;
		if ((_player.Gender == Gender.Male && !oppositeGender) || (_player.Gender == Gender.Female && oppositeGender)) {
			mateGender = Gender.Female;
		}
        Hero hero = CharacterFactory.CreateHero(mateGender, CharacterType.All, true);
		if (Haunted) {
			CharacterFactory.RandomizeCharacter(hero, mateGender, CharacterType.Ghost_Pirate);
		}
		hero.Initialize();
		hero.FacingLeft = true;
		hero.MateStartYear = GameManager.Instance.CurrentYear;
		hero.Died += OnMateDied;
		// Mates stay inactive children of the town until shown elsewhere.
		hero.gameObject.SetActive(false);
		hero.transform.SetParent(transform, false);

		// 5% around 21 (16–26), 5% around 60 (55–65), otherwise the player's age capped at 60 plus
		// −10..10, all clamped to 16–66; e.g. a player of 70 gives 50–70, so at most 66.
		float ageTest = UnityEngine.Random.value;
		int heroAge = _player.Life.Age;
		if (ageTest < 0.05f) {
			heroAge = 21 + UnityEngine.Random.Range(-5, 6);
		}
		else if (ageTest > 0.95) {
			heroAge = 60 + UnityEngine.Random.Range(-5, 6);
		}
		else {
			int playerAge = Mathf.Min(_player.Life.Age, 60);
			heroAge = playerAge + UnityEngine.Random.Range(-10, 11);
		}

		hero.Life.Initialize(86, Mathf.Clamp(heroAge, 16, 66));
		if (!rare) {
			hero.HairColor = _hairColor;
			hero.Rig.SkinColor = _skinColor;
		}

		// Randomize Difficulty
		int heroDiff = 2;
		if (GameManager.Instance.CurrentGeneration >= 4)
			heroDiff = 3;
		heroDiff = UnityEngine.Random.Range(0, heroDiff);
        if (heroDiff == 2)
            heroDiff = -1;
        int diff = Level + heroDiff;
        if (rare)
            diff += 1;
        diff = Mathf.Clamp(diff, 1, 6);
        hero.MateDifficulty = diff;

        // Set mate requirement
        int cultureRoll = UnityEngine.Random.Range(0, Level + 1);
        TownCulture matingCulture = TownCulture.Fame;
        if (cultureRoll == 0) {
            cultureRoll = UnityEngine.Random.Range(0, 11);
            if (cultureRoll == 0)
                matingCulture = TownCulture.Family;
            else
                matingCulture = TownCulture.Exploration;
        } else if (Culture == TownCulture.Money)
            matingCulture = TownCulture.Exploration;
        else
            matingCulture = Culture;

        // E.g. diff 3, Level 2: Exploration asks 1800 fame; Combat asks floor(3 × 3.5 × 3) = 31
        // strength; other cultures ask diff × 5 strength.
        switch(matingCulture) {
            case TownCulture.Money:
                hero.MateRequirement = LootFactory.Create(StatBonusType.Money, diff * 250 * (Level + 1));
                break;
            case TownCulture.Exploration:
                hero.MateRequirement = LootFactory.Create(StatBonusType.Fame, diff * 300 * Level);
                break;
            case TownCulture.Combat:
                hero.MateRequirement = LootFactory.Create(StatBonusType.Strength, Mathf.FloorToInt(diff * 3.5f * (Level + 1)));
                break;
            case TownCulture.Family:
                hero.MateRequirement = LootFactory.Create(EquipmentType.Baby);
                break;
            default:
                hero.MateRequirement = LootFactory.Create(StatBonusType.Strength, diff * 5);
                break;
        }
        
        // Receive bonus traits, random ones if rare
        int traitCount = Mathf.Clamp(diff + UnityEngine.Random.Range(-1, 2), 0, 2);
        for (int i = 0; i < traitCount; ++i) {
			Equipment trait = null;
			if (rare) {
				int forceTier = 0;
				if (UnityEngine.Random.Range(0, 17) == 2) {
					forceTier = 1;
				}
				trait = LootFactory.RandomTrait(forceTier);
			} else if (_townType.Traits.Length > 0) {
				trait = _townType.Traits[UnityEngine.Random.Range(0, _townType.Traits.Length)];
			}
			hero.ReceiveLoot(trait);
        }

        return hero;
    }

    /// <summary>
    /// Only neighbors with a TownImprovement whose node type is listed are counted, both per type
    /// and in total.
    /// </summary>
    public virtual void RefreshTownType() {
        // Keep tabs on neighboring improvements
        NodeType[] neighborType = new NodeType[]{
            NodeType.Farm, 
            NodeType.Factory, 
            NodeType.Bank, 
            NodeType.Wonder,
            NodeType.Barracks,
            NodeType.Academy,
            NodeType.Stronghold,
            NodeType.Observatory,
            NodeType.Station,
            NodeType.Lighthouse,
            NodeType.Blacksmith,
            NodeType.District,
            NodeType.Tavern,
            NodeType.Orphanage,
            NodeType.Circus,
            NodeType.Museum,
            NodeType.Monument,
            NodeType.Cathedral,
            NodeType.Graveyard,
            NodeType.Temple,
            NodeType.School,
            NodeType.Oracle,
            NodeType.Guild
        };
        Dictionary<NodeType, int> areaNeighbors = new Dictionary<NodeType, int>();
        for (int i = 0; i < neighborType.Length; ++i)
            areaNeighbors.Add(neighborType[i], 0);
        Dictionary<TownCulture, int> cultures = new Dictionary<TownCulture, int>();
		// Each index 0..n-1 is cast to TownCulture to build a zeroed tally per culture.
		int cultureTypes = Enum.GetValues(typeof(TownCulture)).Length;
		for (int i = 0; i < cultureTypes; ++i){
            cultures.Add((TownCulture)i, 0);
        }

        // Count neighbors
        int neighborCount = 0;
	    // Reset before recounting so repeated calls do not accumulate Cathedral and Circus
	    // bonuses.
	    MatingFameBonus = 0;
	    BonusCardFlips = 0;
	    if (HostWorldArea != null) {
		    List<Node> neighbors = HostWorldArea.GetNeighbors(this);
		    for (int i = 0; i < neighbors.Count; ++i) {
			    TownImprovement improvement = neighbors[i].GetComponent<TownImprovement>();	
			    if (improvement != null && areaNeighbors.ContainsKey(neighbors[i].type)) {
				    ++areaNeighbors[neighbors[i].type];
				    ++neighborCount;
				    if (cultures.ContainsKey(improvement.Culture)) {
                        ++cultures[improvement.Culture];
                    }

				    if (neighbors[i].type == NodeType.Cathedral) {
					    MatingFameBonus += (neighbors[i] as Cathedral).MatingFameBonus;
				    } else if (neighbors[i].type == NodeType.Circus) {
					    BonusCardFlips += (neighbors[i] as Circus).BonusCardFlips;
				    }
			    }
		    }
	    }

        // Determine culture
        TownCulture culture = TownCulture.Family;
        // The culture with the highest count wins and that count becomes Level; on a tie the one
        // enumerated first keeps it, and with no neighbors it is Family at Level 0.
        int topCult = 0;
        foreach(KeyValuePair<TownCulture, int> cult in cultures)
        {
            if (topCult < cult.Value) {
                topCult = cult.Value;
                culture = cult.Key;
            }
        }
        Level = topCult;
	    if (areaNeighbors[NodeType.Cathedral] > 0) {
		    // Writing the field directly clears the haunt without the setter calling back into
		    // this method.
		    _haunted = false;
	    }

	    // Special types are tested in order and the first match wins. Haunted overrides all with
	    // Level 4; a player owner with 12000+ fame gets Kingdom, Fame culture and Level at least
	    // 5.
	    TownType improvedType = null;
	    if (Haunted) {
		    improvedType = GetTownType("GhostTown");
		    Level = 4;
	    } else if (Owner == _player && _player.Fame >= 12000){ 
		    improvedType = GetTownType("Kingdom");
		    culture = TownCulture.Fame;
		    if (Level < 5) {
				Level = 5;
			}
	    } else if (areaNeighbors[NodeType.Station] >= 2 && areaNeighbors[NodeType.Monument] >= 1 && areaNeighbors[NodeType.Wonder] >= 1) {
		    improvedType = GetTownType("FloatingCity");
        } else if (areaNeighbors[NodeType.Cathedral] >= 2 && areaNeighbors[NodeType.Orphanage] >= 1 && areaNeighbors[NodeType.Academy] >= 1) {
            improvedType = GetTownType("DarkCathedral");
        } else if (areaNeighbors[NodeType.Monument] >= 3) {
            improvedType = GetTownType("GoldenShrine");
        } else if (areaNeighbors[NodeType.School] >= 2 && areaNeighbors[NodeType.Tavern] >= 1 && areaNeighbors[NodeType.Museum] >= 1) {
            improvedType = GetTownType("University");
        } else if (areaNeighbors[NodeType.Cathedral] >= 1 && areaNeighbors[NodeType.Blacksmith] >= 1 && areaNeighbors[NodeType.Museum] >= 1) {
            improvedType = GetTownType("KeyTower");
        } else if (areaNeighbors[NodeType.Barracks] >= 1 && areaNeighbors[NodeType.Station] >= 1 && areaNeighbors[NodeType.Academy] >= 1 && areaNeighbors[NodeType.Circus] >= 1) {
            improvedType = GetTownType("Castle");
        } else if (areaNeighbors[NodeType.Lighthouse] >= 3) {
            improvedType = GetTownType("Port");
        } else if (areaNeighbors[NodeType.District] >= 1 && areaNeighbors[NodeType.Farm] >= 1 && areaNeighbors[NodeType.Station] >= 1) {
            improvedType = GetTownType("Market");
        } else if (areaNeighbors[NodeType.Observatory] >= 3) {
            improvedType = GetTownType("BuilderBay");
        } else if (areaNeighbors[NodeType.Stronghold] >= 3) {
            improvedType = GetTownType("Keep");
        } else if (areaNeighbors[NodeType.District] >= 1 && areaNeighbors[NodeType.Tavern] >= 1 && areaNeighbors[NodeType.School] >= 1) {
            improvedType = GetTownType("CharmSchool");
        } else if (areaNeighbors[NodeType.Factory] >= 2 && areaNeighbors[NodeType.Lighthouse] >= 1) {
            improvedType = GetTownType("Headquarters");
        } else if (areaNeighbors[NodeType.District] >= 2 && areaNeighbors[NodeType.Temple] >= 1) {
            improvedType = GetTownType("Hamlet");
        } else if (areaNeighbors[NodeType.Barracks] >= 3) {
            improvedType = GetTownType("Fort");
        } else if (areaNeighbors[NodeType.Farm] >= 3) {
            improvedType = GetTownType("Ranch");
        } else if (areaNeighbors[NodeType.Temple] >= 3) {
            improvedType = GetTownType("Hospital");
        }
        
        bool resetMates = false;

	    // Any change from an existing type flags a transform, but the tier branch below clears the
	    // flag, so only special types raise it.
	    if (TownType != null && improvedType != TownType) {
		    _townTransformEvent = true;
	    }
        
	    if (improvedType != null) {
		    // Only a new special type resets the mates; keeping the same one keeps them.
		    resetMates = improvedType != TownType;
	    } else {
		    _townTransformEvent = false;
		    
		    // Tier follows the counted neighbors: 0 Slum, 1 Town, 2 Village, 3 City, 4 Metropolis.
		    // Leaving a special type for a tier resets mates; moving between tiers keeps them.
		    string[] townTierNames = new string[] { "Slum", "Town", "Village", "City", "Metropolis" };
		    improvedType = GetTownType(townTierNames[neighborCount]);
		    if (TownType != null && Array.IndexOf(townTierNames, TownType.name) == -1) {
			    resetMates = true;
		    }
	    }

        // Calculate total mateing limit
	    int localLimit = 0;
		if (neighborCount > 0) localLimit++;
		localLimit += areaNeighbors[NodeType.District];
		_tavernCount = areaNeighbors[NodeType.Tavern];
		localLimit += _tavernCount;
		_museumCount = areaNeighbors[NodeType.Museum];
		HasMonument = areaNeighbors[NodeType.Monument] > 0;
		_hasWonder = areaNeighbors[NodeType.Wonder] > 0;
		Culture = culture;
		// These fields are set before RefreshMates, which reads the limit, tavern count and wonder
		// flag.
		TownType = improvedType;
        _mateCountLimit = localLimit;

		RefreshMates(resetMates);
    }

    public override string GetTypeName() {
		return TownType.GetName();
    }

    /// <summary>
    /// Loads a TownType asset from Resources; a missing one logs a warning and returns null, which
    /// the TownType setter ignores, keeping the old type.
    /// </summary>
    protected TownType GetTownType(string name) {
        string typePath = string.Format("Nodes/Town Types/{0}", name);
        TownType type = Resources.Load<TownType>(typePath);
        if (type == null) {
            Debug.LogWarning("Town type not found at path: " + typePath);
        }
	    return type;
    }

    /// <summary>
    /// The callout shows and hides with the town and displays the mate count. It bounces when the
    /// player holds any mate's requirement or a Monument is adjacent, never with zero mates, and
    /// its icon is half transparent when there are none.
    /// </summary>
    protected virtual void RefreshMateCountCallout() {
        if (_mateCountCallout != null) {
            _mateCountCallout.gameObject.SetActive(gameObject.activeSelf);
            _mateCountCallout.Text = Mates.Count.ToString();
            if (gameObject.activeSelf) {
                _mateCountCallout.StartTracking(transform);
            }

            bool canMate = false;
            for (int i = 0; i < Mates.Count; ++i) {
                if (_player.HasLoot(Mates[i].GetMateRequirement(_player)) || HasMonument) {
                    canMate = true;
                    break;
                }
            }
            if (canMate) {
                _mateCountCallout.Scaler.Bounce();
            } else {
                _mateCountCallout.Scaler.Stop();
            }

            Color calloutColor = _mateCountCallout.IconColor;
            if (Mates.Count > 0) {
                calloutColor.a = 1;
            } else {
                calloutColor.a = 0.5f;
            }
            _mateCountCallout.IconColor = calloutColor;
        }
    }

    public override void SaveObjects(BinaryWriter writer) {
	    base.SaveObjects(writer);
        // LoadObjects reads these three values back in the same order.
        writer.Write(_haunted);
        SaveLoadManager.Write(writer, (Color32)_hairColor, false);
        SaveLoadManager.Write(writer, (Color32)_skinColor, false);
    }

    public override void LoadObjects(BinaryReader reader) {
	    base.LoadObjects(reader);
	    // The Haunted setter runs RefreshTownType during load, before the saved colors are read.
	    Haunted = reader.ReadBoolean();
        _hairColor = SaveLoadManager.ReadColor32(reader, false);
        _skinColor = SaveLoadManager.ReadColor32(reader, false);
    }

    public override void SaveConnections(BinaryWriter writer) {
	    base.SaveConnections(writer);
        // An owner is stored as its host node's position plus its index in that node's Characters
        // as a byte; without one, the death year is stored as a short.
        writer.Write(_owner != null);
        if (_owner != null) {
            writer.Write(_owner.transform.position.x);
            writer.Write(_owner.transform.position.y);
            writer.Write((byte)_owner.HostNode.Characters.IndexOf(_owner));
        } else {
            writer.Write((short)_ownerDeathYear);
        }
        // Mate count is a byte, followed by each mate's own save data.
        writer.Write((byte)Mates.Count);
        for (int i = 0; i < Mates.Count; ++i) {
            Mates[i].Save(writer);
        }
    }

    public override void LoadConnections(BinaryReader reader) {
	    base.LoadConnections(reader);
        bool hasOwner = reader.ReadBoolean();
        if (hasOwner) {
            Vector2 pos;
            pos.x = reader.ReadSingle();
            pos.y = reader.ReadSingle();
            Node ownerNode = GameManager.Instance.World.GetNode(pos);
            byte id = reader.ReadByte();

            // The owner is found by looking up the node at the saved position and taking the
            // character at the saved index.
            Owner = ownerNode.Characters[id];
        } else {
            _ownerDeathYear = reader.ReadInt16();
        }
        // Mates the Haunted setter made in LoadObjects give way to the saved ones.
        for (int i = 0; i < Mates.Count; ++i) {
            if (Mates[i] != null) {
                Destroy(Mates[i].gameObject);
            }
        }
        Mates.Clear();
        byte count = reader.ReadByte();
        for (int i = 0; i < count; ++i) {
            Hero hero = CharacterFactory.CreateHero(CharacterType.All, true);
            hero.Load(reader);
            // Loaded mates get the same wiring as in CreateMate: death handler, hidden, parented
            // to the town.
            hero.Died += OnMateDied;
            hero.gameObject.SetActive(false);
            hero.transform.SetParent(transform, false);
            Mates.Add(hero);
        }
        // Recomputes type and mates with the restored data; the transform flag is then cleared so
        // loading queues no transform action.
        RefreshTownType();

	    _townTransformEvent = false;
    }
}
