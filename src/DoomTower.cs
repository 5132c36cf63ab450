/*
 * Runs a countdown tower that, unless kept sealed, spawns a boss and then strikes nearby towns.
 * Each new generation lowers GenerationsToDoom. Clearing every OfferingPot in the area adds time
 * back. Reaching zero marks the tower cleared, spawns the area boss and starts MeteorTimer. While
 * the boss exists, each year lowers MeteorTimer; at zero the tower queues its own action, whose
 * coroutine damages the improvements around a town in the player's area. A year that passes with
 * no boss while the tower is cleared reseals it and resets the countdown.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class DoomTower : Town
{
    /// <summary>
    /// Generations left before the tower breaks. Initialize sets it to 16, while the pot reward,
    /// resealing and loading cap it at 15.
    /// </summary>
    public int GenerationsToDoom = 16;
    /// <summary>
    /// Years until the next strike. It counts down only while the area has a boss, and is reset to
    /// 30 after a town is hit or to 3 when no target was found.
    /// </summary>
    public int MeteorTimer = 30;

    /// <summary>
    /// Set when the countdown breaks the tower and the boss is spawned; reset when the tower is
    /// resealed.
    /// </summary>
    private NodeClearedHandler _clearedHandler;
    /// <summary>
    /// The pots in the host area whose NodeCleared events this tower listens to.
    /// RefreshOfferingPots rebuilds the list.
    /// </summary>
    private List<OfferingPot> _offeringPots;

    private Fader _fader;

    protected override void Awake()
    {
        base.Awake();

        _clearedHandler = GetComponent<NodeClearedHandler>();
        this._mateCountLimit = 1;
        
        _fader = GetComponent<Fader>();
    }

    public override void Initialize()
    {
        // The town type is set first so it is already in place when base.Initialize runs.
        RefreshTownType();
        base.Initialize();

        // The countdown is set after base.Initialize, so the first new generation brings it to 15.
        GenerationsToDoom = 16;
        _clearedHandler.Initialize();
        RefreshOfferingPots();
    }

    private void RefreshOfferingPots()
    {
        // Unsubscribes the previous pots first. Otherwise a pot kept across refreshes would call
        // OnOfferingPotCleared once per subscription.
        if (_offeringPots != null)
        {
            for (int counter = 0; counter < _offeringPots.Count; counter++)
            {
                // Listen for OfferingPot Gets Cleared
                NodeClearedHandler handler = _offeringPots[counter].GetComponent<NodeClearedHandler>();
                handler.NodeCleared -= OnOfferingPotCleared;
            }
        }
        _offeringPots = this.HostWorldArea.FindNodes<OfferingPot>();
        for (int counter = 0; counter < _offeringPots.Count; counter++)
        {
            // Listen for OfferingPot Gets Cleared
            NodeClearedHandler handler = _offeringPots[counter].GetComponent<NodeClearedHandler>();
            handler.NodeCleared += OnOfferingPotCleared;
        }
    }

    protected override Hero CreateMate(bool rare = false)
    {
        // There is a 10% chance of a rare mate, who has the player's own gender; otherwise the
        // mate has the other gender. For example, a female player rolling 0.05 gets a female mate.
        bool findRareMate = Random.value < 0.1f;
        Gender mateGender = Gender.Male;
        if( (_player.Gender == Gender.Male  && findRareMate == false)
        ||  (_player.Gender == Gender.Female && findRareMate))
        {
            mateGender = Gender.Female;
        }

        // Create Ghost Mate
        Hero mate = CharacterFactory.CreateSpiritMate(CharacterType.SpiritMate, 100);
        mate.Initialize();
        mate.Gender = mateGender;
        mate.FacingLeft = true;
        mate.MateStartYear = GameManager.Instance.CurrentYear;
        mate.Died += OnMateDied;
        mate.gameObject.SetActive(false);
        mate.transform.SetParent(this.transform, false);

        int playerAge = _player.Life.Age;
        // The second argument is the player's age clamped to 16..66. A player aged 70 gives 66 and
        // one aged 12 gives 16.
        mate.Life.Initialize(99, Mathf.Clamp(playerAge, 16, 66));
        mate.MateDifficulty = 6;
        // This mate requires 30000 fame.
        mate.MateRequirement = LootFactory.Create(StatBonusType.Fame, 30000);
        int equipmentCount = 2;
        // Each of the two slots draws a random trait of the tower's town type independently, so
        // the same trait can come twice.
        for (int counter = 0; counter < equipmentCount; counter++)
        {
            Equipment equipment = null;
            if (_townType.Traits.Length > 0)
            {
                equipment = _townType.Traits[Random.Range(0, _townType.Traits.Length)];
            }
            mate.ReceiveLoot(equipment);
        }
        return mate;
    }
    
	/// <summary>
	/// Runs whenever any pot is cleared, but acts only once every pot is cleared. It then adds
	/// three generations, capped at 15 (9 becomes 12, 14 becomes 15), resets all pots so they must
	/// be cleared again, and completes the quest if it is not complete yet.
	/// </summary>
	private void OnOfferingPotCleared(Node node)
    {
        bool allOfferingPotsCleared = true;
        for (int counter = 0; counter < _offeringPots.Count; counter++)
        {
            if (_offeringPots[counter].Cleared == false)
            {
                allOfferingPotsCleared = false;
                break;
            }
        }
        if (allOfferingPotsCleared)
        {
            GenerationsToDoom = Mathf.Min(GenerationsToDoom + 3, 15);
            for (int counter = 0; counter < _offeringPots.Count; counter++)
            {
                _offeringPots[counter].Cleared = false;
            }
            if( Quest.Complete == false)
            {
                Quest.Complete = true;
            }
        }
    }

    /// <summary>
    /// Left empty, so this town spawns no heroes.
    /// </summary>
    public override void SpawnHero()
    {
    }

    public override void RefreshTownType()
    {
        this.TownType = GetTownType("DoomTower");
        RefreshMates(false);
    }

    /// <summary>
    /// With no boss and the tower cleared, the tower reseals: the countdown goes to 15, the pots
    /// and the cleared flag are reset, mates and the callout are refreshed, the red pulse stops and
    /// a World Saved toast is shown. With a boss present, MeteorTimer drops by one, and at zero or
    /// below the tower queues itself as an action. Otherwise a year change does nothing.
    /// </summary>
    protected override void OnYearChanged(int currentYear)
    {
        Debug.Log("DoomTower year changed");
        if( HostWorldArea.Boss == null)
        {
            if (_clearedHandler != null && _clearedHandler.Cleared)
            {
                Debug.Log("Resealing the Doom Tower!");
                GenerationsToDoom = 15;
                for (int counter = 0; counter < _offeringPots.Count; counter++)
                {
                    _offeringPots[counter].Cleared = false;
                }
                _clearedHandler.Cleared = false;
                RefreshMates(false);
                RefreshMateCountCallout();

                _fader.StopColorLerp();
                Renderer.color = Color.white;

                Toaster.ToastInfo toastInfo = GameManager.Instance.Toaster.CreateToastInfo(I2.Loc.ScriptLocalization.Get("World Saved!"), I2.Loc.ScriptLocalization.Get("World Saved Message"), Renderer.sprite, string.Empty, true);
                GameManager.Instance.Toaster.Show(toastInfo);
            }
        }
        else
        {
            // Check the Meteor Timer to see if we need to do rain
            MeteorTimer--;
            if (MeteorTimer <= 0)
            {
                // Once this queued action runs, DoAction sees MeteorTimer at or below zero and
                // starts the strike.
                GameManager.Instance.AddAction(this, 0);
            }
        }
    }
    
    public override bool HasAction()
    {
        // True while a strike is due, otherwise whatever the town itself reports. DoMeteorStrike
        // checks this again when it ends.
        return MeteorTimer <= 0 || base.HasAction();
    }

    public override void DoAction()
    {
        if (MeteorTimer <= 0)
        {
            // The object is activated first because Unity cannot start a coroutine on an inactive
            // GameObject.
            gameObject.SetActive(true);
            StartCoroutine(DoMeteorStrike());
        }
        else
        {
            base.DoAction();
        }
    }

    /// <summary>
    /// Skips the strike entirely when the player is in a Volcano or Meadow area. Otherwise it
    /// targets the first town there whose type is neither Slum nor Kingdom. The camera zooms out,
    /// moves to the boss for a roar and an attack, then zooms out and down to the town. Fire
    /// effects and -3000 lifespan callouts are shown, and after a pause each chosen improvement
    /// loses 3000 lifespan. The camera state pushed at the start is popped before the action
    /// finishes.
    /// </summary>
    private IEnumerator DoMeteorStrike()
    {
        bool townDestroyed = false;
        if (GameManager.Instance.Player.HostWorldArea is VolcanoWorldArea == false
        && GameManager.Instance.Player.HostWorldArea is MeadowWorldArea == false)
        {
            List<Town> playerWorldTowns = GameManager.Instance.Player.HostWorldArea.FindNodes<Town>();
            if (playerWorldTowns != null && playerWorldTowns.Count > 0)
            {
                Town targetTown = null;
                for (int counter = 0; counter < playerWorldTowns.Count; counter++)
                {
                    if (playerWorldTowns[counter].TownType.name != "Slum"
                    && playerWorldTowns[counter].TownType.name != "Kingdom")
                    {
                        targetTown = playerWorldTowns[counter];
                        break;
                    }
                }

                if (targetTown != null)
                {
                    Debug.Log("Meteoring a Town in player area");
                    // Rise up to Meteor Height
                    CameraController camera = GameManager.Instance.CameraController;
                    GameManager.Instance.ClosePanels();
                    camera.PushState();
                    camera.UseWorldOffset = false;
                    // int.MaxValue asks for the largest camera size. Each wait loop yields one
                    // frame at a time until the camera stops moving.
                    camera.TargetSize = int.MaxValue;
                    while (camera.Moving)
                    {
                        yield return null;
                    }
                    // This branch runs only after MeteorTimer reached zero, and OnYearChanged
                    // counts the timer down only while HostWorldArea.Boss is set.
                    camera.TargetPosition = HostWorldArea.Boss.transform.position;
                    camera.TargetSize = 2.3f;
                    while (camera.Moving)
                    {
                        yield return null;
                    }
                    HostWorldArea.Open(HostWorldArea.Boss.WorldAreaCoords);
                    SoundEffectsController.Play(SoundType.Boss6Roar, 0.2f, 1.0f);
                    HostWorldArea.Boss.PlayAttack();
                    yield return new WaitForSeconds(1.5f);

                    // Pan Back down
                    camera.TargetSize = int.MaxValue;
                    while (camera.Moving)
                    {
                        yield return null;
                    }
                    camera.TargetPosition = targetTown.transform.position;
                    camera.TargetSize = 2.3f;
                    while (camera.Moving)
                    {
                        yield return null;
                    }

                    // Collect all Town Improvements in a list
                    List<Node> townNeighbors = targetTown.HostWorldArea.GetNeighbors(targetTown);
                    List<TownImprovement> targetImprovements = new List<TownImprovement>();
                    // Opens the town cell and every neighbor cell so the strike is visible.
                    targetTown.HostWorldArea.Open(targetTown.WorldAreaCoords);
                    for (int counter = 0; counter < townNeighbors.Count; counter++)
                    {
                        targetTown.HostWorldArea.Open(townNeighbors[counter].WorldAreaCoords);
                    }

                    yield return new WaitForSeconds(0.5f);
                    // Play Effects
                    int damage = 3000;
                    for (int counter = 0; counter < townNeighbors.Count; counter++)
                    {
                        // Border nodes get no fire effect. The damage check below is separate, so
                        // any neighbor with a TownImprovement that has a Life is still collected.
                        if (townNeighbors[counter] != null && townNeighbors[counter].type != NodeType.Border)
                        {
                            targetTown.HostWorldArea.Open(townNeighbors[counter].WorldAreaCoords);
                            townNeighbors[counter].PlayEffect("FX/FireParticleFX", true, 2);
                        }
                        TownImprovement townImprovement = townNeighbors[counter].GetComponent<TownImprovement>();
                        if (townImprovement != null && townImprovement.Life != null
                            && (townNeighbors[counter] is BuildLocation == false)
                            && (townNeighbors[counter] is Station == false))
                        {
                            targetImprovements.Add(townImprovement);
                            // Each callout is destroyed after two seconds. The damage itself is
                            // applied later, in one pass.
                            Callout damageCallout = GameManager.Instance.WorldCalloutHost.Add(LootFactory.Create(StatBonusType.Lifespan, -damage));
                            damageCallout.GrowUp(townNeighbors[counter].transform);
                            Destroy(damageCallout.gameObject, 2.0f);
                        }
                    }
                    targetTown.PlayEffect("FX/FireParticleFX", true, 2);
                    GameManager.Instance.Toaster.Show(I2.Loc.ScriptLocalization.Get("Demon Attack!"), I2.Loc.ScriptLocalization.Get("Demon Attack Message"), NodeFactory.GetIcon(NodeType.DoomTower), string.Empty, false);
                    yield return new WaitForSeconds(1.0f);
                    SoundEffectsController.Play(SoundType.DestroyBuilding, 1.0f, 1.0f);
                    // Apply Damage to Target Improvements
                    for (int counter = 0; counter < targetImprovements.Count; counter++)
                    {
                        targetImprovements[counter].Life.Lifespan -= damage;
                    }

                    // Give Pause
                    yield return new WaitForSeconds(1);
                    townDestroyed = true;

                    // Pan Back Up
                    yield return camera.PopState();
                }
            }
        }
        // A hit resets the timer to 30 years. A miss (a skipped area type or no eligible town)
        // retries after 3.
        if (townDestroyed)
        {
            MeteorTimer = 30;
        }
        else
        {
            MeteorTimer = 3;
        }

        yield return null;
        // Check if Action is complete
        if (HasAction())
        {
            DoAction();
        }
        else
        {
            ReportActionComplete();
        }
    }

    private void OnDoomTowerBroken()
    {
        // The cleared flag makes this run once per break. It marks the tower broken, puts the
        // first strike three years out, spawns the area boss on the tower's node, adds an already
        // discovered quest to kill it and plays the boss's sound.
        if (_clearedHandler.Cleared == false)
        {
            _clearedHandler.Cleared = true;
            MeteorTimer = 3;
            HostWorldArea.SpawnBoss();
            this.AddCharacter(HostWorldArea.Boss, true, false);

            Quest bossQuest = QuestFactory.CreateKillBoss(HostWorldArea.Boss, HostWorldArea.Difficulty, 500);
            bossQuest.Discovered = true;
            GameManager.Instance.QuestManager.AddQuest(bossQuest, HostWorldArea, true);
            SoundEffectsController.PlayBossSound(HostWorldArea.Boss.BossClass);
        }
    }

    /// <summary>
    /// Shows the countdown number over the tower: it bounces at 1, is hidden at 0 or below and
    /// stays still otherwise. It tracks the tower's transform only while the tower is active.
    /// </summary>
    protected override void RefreshMateCountCallout()
    {
        if (_mateCountCallout != null)
        {
            _mateCountCallout.gameObject.SetActive(gameObject.activeSelf);
            _mateCountCallout.Text = GenerationsToDoom.ToString();
            if (GenerationsToDoom == 1)
            {
                _mateCountCallout.gameObject.SetActive(true);
                _mateCountCallout.Scaler.Bounce();
            }
            else if( GenerationsToDoom <= 0)
            {
                _mateCountCallout.gameObject.SetActive(false);
                _mateCountCallout.Scaler.Stop();
            }
            else
            {
                _mateCountCallout.gameObject.SetActive(true);
                _mateCountCallout.Scaler.Stop();
            }
            if (gameObject.activeSelf)
            {
                _mateCountCallout.StartTracking(transform);
            }
        }
    }
    
	public override void OnNewGenerationStarted()
    {
        // The countdown drops and the break check runs before base.OnNewGenerationStarted. For
        // example, at 1 the count becomes 0; if the tower is not cleared and no boss exists, the
        // tower breaks.
        GenerationsToDoom--;
        RefreshMates(false);
        if (GenerationsToDoom <= 0
        && (_clearedHandler.Cleared == false)
        && (HostWorldArea.Boss == null))
        {
            Debug.Log("The World is Ending!!!");
            OnDoomTowerBroken();
        }
        // At 1 or below, a white-to-red color pulse starts unless one is already running. Above 1,
        // the tint is reset to white.
        if (GenerationsToDoom <= 1)
        {
            if (_fader && !_fader.isColorFading())
                _fader.BounceColor(1.5f, Color.white, new Color(0.9f, 0, 0, 1.0f), -1);
        }
        else
        {
            _fader.StopColorLerp();
            GetComponent<SpriteRenderer>().color = Color.white;
        }
        base.OnNewGenerationStarted();
        // Reveal Neighbors
        if (GenerationsToDoom <= 14)
        {
            int revealRadius = 1;
            float radiusSqr = revealRadius * revealRadius;
            Coords initialCoords = this.WorldAreaCoords;
            Coords coords = new Coords();
            for (coords.y = initialCoords.y - revealRadius; coords.y <= initialCoords.y + revealRadius; coords.y++)
            {
                for (coords.x = initialCoords.x - revealRadius; coords.x <= initialCoords.x + revealRadius; coords.x++)
                {
                    if (coords.SqrDistance(initialCoords) <= radiusSqr)
                    {
                        this.HostWorldArea.Open(coords);
                    }
                }
            }
        }
    }

    public override string GetTypeName()
    {
        return I2.Loc.ScriptLocalization.Get(this.NameKey);
    }

    public override string GetName()
    {
        return GetTypeName();
    }

    public override void SaveObjects(BinaryWriter writer)
    {
        base.SaveObjects(writer);
        // Stored as bytes, and values are clamped to 15 and 30 when loading. A negative count is
        // saved as 0, which still counts as broken.
        writer.Write((byte)Mathf.Max(GenerationsToDoom, 0));
        writer.Write((byte)MeteorTimer);
    }

    public override void LoadObjects(BinaryReader reader)
    {
        base.LoadObjects(reader);
        GenerationsToDoom = reader.ReadByte();
        if (GenerationsToDoom > 15)
        {
            GenerationsToDoom = 15;
        }
        MeteorTimer = reader.ReadByte();
        if (MeteorTimer > 30)
        {
            MeteorTimer = 30;
        }
    }

    public override void LoadConnections(BinaryReader reader)
    {
        base.LoadConnections(reader);
        // The pots are looked up again once every node is loaded, because subscriptions are not
        // saved.
        RefreshOfferingPots();
    }
}
