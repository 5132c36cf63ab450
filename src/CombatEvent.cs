/*
 * Runs a one-on-one fight between the player and an enemy Character. StartSequence binds the HUD
 * to both sides and shows a difficulty prediction and the fame cost of fleeing. PlaySequence saves
 * the enemy's world placement and runs both fighters in. A click on the enemy, or
 * DoSelectedAction, starts DoAttack: it rolls strength plus equipment buffs, then has the winner
 * roll damage against the loser's armor, applies lifespan damage, fame and any stealing, and ends
 * the sequence. The exit sign runs DoPlayerFlee instead. Both paths check and clear _interactable,
 * and CleanUp returns a surviving enemy to the world.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class CombatEvent : EventSequence
{

    /// <summary>
    /// Outcome colours for the prediction and results text: the easy colour marks a strong lead or
    /// a victory, caution a close match, danger a weak position or a defeat.
    /// </summary>
    public Color _easyColor = Color.green;
    public Color _cautionColor = Color.yellow;
    public Color _dangerColor = Color.red;

    /// <summary>
    /// RollStarted fires as the strength roll begins. AttackStarted fires just before the winner
    /// runs at the loser. ExitSignClicked fires on every exit-sign click. EnemyKilled fires only
    /// when the player wins and the enemy is dead after damage.
    /// </summary>
    public event Action RollStarted;
    public event Action AttackStarted;
    public event Action ExitSignClicked;
    public event Action EnemyKilled;

    Vector2 _playerTarget;
    Character _enemy;
    Vector2 _enemyStart;
    Vector2 _enemyTarget;
    Callout _playerLifespanCallout;
    Callout _playerActionCallout;
    Callout _enemyActionCallout;
    Callout _enemyLifespanCallout;
    Text _predictionText;
    Scaler _predictionTextScaler;
    Text _resultsText;
    GameObject _predictionPanel;
    Callout _fleeFameLossCallout;
    GameObject _attackButton;
    StatBonus _fleeFameLossLoot;
    CameraShake _cameraShake;
    BuffViewHost _playerBuffsStrength;
    BuffViewHost _playerBuffsDamage;
    BuffViewHost _playerBuffsArmor;
    BuffViewHost _enemyBuffsStrength;
    BuffViewHost _enemyBuffsDamage;
    BuffViewHost _enemyBuffsArmor;

    /// <summary>
    /// The enemy's world placement, saved in PlaySequence before MoveCharacterIntoEvent changes it
    /// and handed back in CleanUp when the enemy survives.
    /// </summary>
    Transform _enemyWorldParent;
    Vector2 _enemyWorldPos;
    int _enemyWorldLayer;
    int _enemyWorldSortingLayerID;
    int _enemyWorldSortingOrder;
    bool _enemyWorldFacingLeft;

    AudioSource _stingerAudioSource;

    /// <summary>
    /// DoAttack indexes this array directly: entries 0 to 2 are picked at random for a normal win,
    /// 3 for beating a boss and 4 for a loss, so it needs at least five clips.
    /// </summary>
    public AudioClip[] StingerClips;

    public Callout PlayerActionCallout { get { return _playerActionCallout; } }
    public GameObject AttackButton { get { return _attackButton; } }

    GameObject _selectorArrow;

    /// <summary>
    /// Kept so OnEnemyClicked can stop the entry coroutine before it reaches its final step and
    /// shows the selector arrow again.
    /// </summary>
    Coroutine _charactersEnterCoroutine;

    /// <summary>
    /// Read once by the next DoAttack, which resets it to false. It then fixes the player's base
    /// roll at full Strength and rolls the enemy's base strictly below that. Strength buffs are
    /// still added afterwards.
    /// </summary>
    public bool ForcePlayerWin { get; set; }
    /// <summary>
    /// Set to true in Awake and again in CleanUp, so a false value lasts for one combat only.
    /// </summary>
    public bool PlayerCanFlee { get; set; }

    /// <summary>
    /// Caches HUD parts by their order in the hierarchy. The first four Callouts under BottomRow
    /// and the first six BuffViewHosts under this object are assigned by index, so reordering those
    /// children in the scene swaps their roles. The arrow label is localized once here, and the
    /// arrow stays hidden until the enemy has entered.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        
        Transform hud = transform.Find("HUD");
        Transform bottomrow = hud.Find("BottomRow");

        Callout[] callouts = bottomrow.GetComponentsInChildren<Callout>();        
        _playerLifespanCallout = callouts[0];
        _playerActionCallout = callouts[1];
        _enemyActionCallout = callouts[2];
        _enemyLifespanCallout = callouts[3];

        _cameraShake = GetComponent<CameraShake>();

        _predictionPanel = hud.Find("Prediction Panel").gameObject;

        _predictionText = _predictionPanel.transform.GetComponentInChildren<Text>();
        _predictionTextScaler = _predictionText.GetComponent<Scaler>();

        _resultsText = hud.Find("CombatResultsPanel").GetComponentInChildren<Text>();
        _fleeFameLossCallout = _letterbox.Find("ExitSign").GetComponentInChildren<Callout>();

        BuffViewHost[] buffViewHosts = transform.GetComponentsInChildren<BuffViewHost>();
        _playerBuffsStrength = buffViewHosts[0];
        _playerBuffsDamage = buffViewHosts[1];
        _playerBuffsArmor = buffViewHosts[2];
        _enemyBuffsStrength = buffViewHosts[3];
        _enemyBuffsDamage = buffViewHosts[4];
        _enemyBuffsArmor = buffViewHosts[5];

        _attackButton = bottomrow.Find("Middle").Find("AttackButton").gameObject;        

        PlayerCanFlee = true;

        _stingerAudioSource = GetComponent<AudioSource>();

        _selectorArrow = transform.Find("LetterboxPanel").Find("EnemyTarget").Find("SelectorArrow").gameObject;
        _selectorArrow.GetComponentInChildren<Text>().text = I2.Loc.ScriptLocalization.Get("Attack");
        _selectorArrow.SetActive(false);
    }

    /// <summary>
    /// Expects a Character as the source, because the cast result is used right away without a
    /// check. It also picks boss or normal combat music.
    /// </summary>
    public override void StartSequence(IActionable source)
    {
        base.StartSequence(source);

        _enemy = source as Character;

        SetBackgroundSprites(_enemy.HostWorldArea.Skin.ForestBackground);

        _selectorArrow.SetActive(false);

        if (_enemy.IsBoss)
        {
            GameManager.Instance.ChangeMusicToTheme(GameManager.MusicChangeType.CombatBossBattle);
        }
        else
        {
            GameManager.Instance.ChangeMusicToTheme(GameManager.MusicChangeType.Combat);
        }

        Transform hud = transform.Find("HUD");

        Transform topRow = hud.Find("TopRow");
        DataBinding.SetSourceInChildren(topRow.Find("Left"), _player);
        DataBinding.SetSourceInChildren(topRow.Find("Right"), _enemy);

        Transform bottomRow = hud.Find("BottomRow");
        _attackButton.SetActive(true);
        _resultsText.enabled = false;

        Transform left = bottomRow.Find("Left");
        DataBinding.SetSourceInChildren(left, _player);
        Slider leftLifespanSlider = left.GetComponentInChildren<Slider>();
        // Each lifespan bar's maximum is that character's TopLifespanReached, so the bar shows
        // current lifespan against the best lifespan the character has reached.
        leftLifespanSlider.maxValue = _player.Life.TopLifespanReached;

        Transform right = bottomRow.Find("Right");
        DataBinding.SetSourceInChildren(right, _enemy);
        Slider rightLifespanSlider = right.GetComponentInChildren<Slider>();
        rightLifespanSlider.maxValue = _enemy.Life.TopLifespanReached;

        _player.ReportPropertyValues();
        _enemy.ReportPropertyValues();

        // Shows the full strength range, such as "0-12", before the roll. DoAttack rolls over the
        // same range, 0 to Strength inclusive.
        _playerActionCallout.Text = "0-" + _player.Strength.ToString();
        _playerActionCallout.Icon = LootFactory.GetIcon(StatBonusType.Strength);

        _enemyActionCallout.Text = "0-" + _enemy.Strength.ToString();
        _enemyActionCallout.Icon = LootFactory.GetIcon(StatBonusType.Strength);

        // The hosts keep their views between combats, so they are emptied here before
        // DoCharactersEnter refills them.
        _playerBuffsStrength.Clear();
        _playerBuffsDamage.Clear();
        _playerBuffsArmor.Clear();

        _enemyBuffsStrength.Clear();
        _enemyBuffsDamage.Clear();
        _enemyBuffsArmor.Clear();

        // The flee cost is a negative tenth of fame rounded down, then shrunk by the discount.
        // With Fame 95: -9.5 floors to -10. With a discount of 0.25: -10 + 2.5 = -7.5, which
        // floors to -8.
        int fameLoss = Mathf.FloorToInt(_player.Fame * -0.1f);
        fameLoss = Mathf.FloorToInt(fameLoss - fameLoss * _player.Abilities.CombatRunFameDiscount);
        _fleeFameLossCallout.Text = fameLoss.ToString();

        // Built now so DoPlayerFlee can hand it over without computing it again.
        _fleeFameLossLoot = LootFactory.Create(StatBonusType.Fame, fameLoss);

        // With 10 against 5 the ratio is 2.0, which is easy. With 8 against 10 it is 0.8, which is
        // caution. With 7 against 10 it is 0.7, which is danger.
        float effectiveStrengthRatio = (float)_player.Strength / (float)_enemy.Strength;

        _predictionPanel.SetActive(true);
        if (effectiveStrengthRatio >= 2.0f)
        {
            _predictionText.color = _easyColor;
            _predictionText.text = I2.Loc.ScriptLocalization.Get("Combat/Easy");
        }
        else if (effectiveStrengthRatio >= 0.75)
        {
            _predictionText.color = _cautionColor;
            _predictionText.text = I2.Loc.ScriptLocalization.Get("Combat/Caution");
        }
        else
        {
            _predictionText.color = _dangerColor;
            _predictionText.text = I2.Loc.ScriptLocalization.Get("Combat/Danger");
        }

        // The volume is read from the settings at the start of each combat, so a change made
        // between fights takes effect.
        _stingerAudioSource.volume = SettingsMenu.SfxVolume;

    }

    /// <summary>
    /// Saves the enemy's parent, position, facing, layer and sorting before MoveCharacterIntoEvent,
    /// because CleanUp needs them to put a surviving enemy back.
    /// </summary>
    public override void PlaySequence()
    {
        _enemyWorldParent = _enemy.transform.parent;
        _enemyWorldPos = _enemy.transform.position;
        _enemyWorldFacingLeft = _enemy.FacingLeft;
        _enemyWorldLayer = _enemy.gameObject.layer;
        _enemyWorldSortingLayerID = _enemy.Renderer.SortingLayerID;
        _enemyWorldSortingOrder = _enemy.Renderer.SortingOrder;

        MoveCharacterIntoEvent(_enemy);

        // Half the event scale minus one centers the sprite on the marker. With EventScale (4,4)
        // the offset is (1,1). The player's x is negated to (-1,1) because the player stands on
        // the opposite side from the enemy.
        Vector2 playerCenterOffset = _player.EventScale / 2.0f - Vector2.one;
        playerCenterOffset.x = -playerCenterOffset.x;

        RectTransform marker = _letterbox.Find("PlayerTarget") as RectTransform;
        _playerTarget = (Vector2)marker.TransformPoint(marker.rect.center) + playerCenterOffset;

        Vector2 centerOffset = _enemy.EventScale / 2.0f - Vector2.one;

        marker = _letterbox.Find("EnemyStart") as RectTransform;
        _enemyStart = (Vector2)marker.TransformPoint(marker.rect.center) + centerOffset;

        marker = _letterbox.Find("EnemyTarget") as RectTransform;
        _enemyTarget = (Vector2)marker.TransformPoint(marker.rect.center) + centerOffset;

        // The enemy starts at its EnemyStart marker, facing left toward the player, before it runs
        // to EnemyTarget.
        _enemy.transform.position = _enemyStart;
        _enemy.FacingLeft = true;

        _charactersEnterCoroutine = StartCoroutine(DoCharactersEnter());
    }

    /// <summary>
    /// Builds and shows all six buff hosts, then runs both fighters to their targets at speed 21.
    /// It waits while the base _movingCount is above zero and only then shows the selector arrow,
    /// and only for non-boss enemies.
    /// </summary>
    IEnumerator DoCharactersEnter()
    {
        CreateBuffViews(_player, StatBonusType.Strength, _playerBuffsStrength);
        CreateBuffViews(_player, StatBonusType.Damage, _playerBuffsDamage);
        CreateBuffViews(_player, StatBonusType.Armor, _playerBuffsArmor);
        CreateBuffViews(_enemy, StatBonusType.Strength, _enemyBuffsStrength);
        CreateBuffViews(_enemy, StatBonusType.Damage, _enemyBuffsDamage);
        CreateBuffViews(_enemy, StatBonusType.Armor, _enemyBuffsArmor);
        
        _playerBuffsStrength.gameObject.SetActive(true);
        _playerBuffsDamage.gameObject.SetActive(true);
        _playerBuffsArmor.gameObject.SetActive(true);
        _enemyBuffsStrength.gameObject.SetActive(true);
        _enemyBuffsDamage.gameObject.SetActive(true);
        _enemyBuffsArmor.gameObject.SetActive(true);

        RunPlayer(_playerStart, _playerTarget, 21.0f);
        RunCharacter(_enemy, _enemyStart, _enemyTarget, 21.0f);

        SoundEffectsController.PlayBossSound(_enemy.BossClass);

        while (_movingCount > 0)
        {
            yield return null;
        }

        if (!_enemy.IsBoss)
        {
            _selectorArrow.SetActive(true);
        }
    }

    /// <summary>
    /// Adds one view to the host for each equipped item whose value for the given stat is not zero
    /// on both ends. Empty equipment slots are skipped.
    /// </summary>
    public void CreateBuffViews(Character character, StatBonusType statType, BuffViewHost buffViewHost)
    {
        for (int i = 0; i < character.Equipment.Length; i++)
        {
            Equipment equipment = character.Equipment[i];

            if (equipment != null)
            {
                // An item without the town-only flag always counts. A town-only item counts for a
                // Hero standing on a Town, or for a non-Hero standing on a Lair.
                if (!equipment.ActivatesOnTownOnly || ( character is Hero && character.HostNode is Town ) || ( !(character is Hero) && character.HostNode is Lair))
                {
                    int minValue = 0;
                    int maxValue = 0;
                    switch (statType)
                    {
                        case StatBonusType.Strength:
                            minValue = equipment.MinStrength;
                            maxValue = equipment.MaxStrength;
                            // An item linked to the character's current world area adds
                            // AreaStrengthBuff to both ends of its range.
                            if ((equipment.ActivatesInDesert && character.HostWorldArea is DesertWorldArea) ||
                                (equipment.ActivatesInForest && character.HostWorldArea is ForestWorldArea) ||
                                (equipment.ActivatesInMeadow && character.HostWorldArea is MeadowWorldArea) || 
                                (equipment.ActivatesInIsland && character.HostWorldArea is IslandWorldArea) ||
                                (equipment.ActivatesInSwamp && character.HostWorldArea is SwampWorldArea) ||
                                (equipment.ActivatesInVolcano && character.HostWorldArea is VolcanoWorldArea))
                            {
                                minValue += equipment.AreaStrengthBuff;
                                maxValue += equipment.AreaStrengthBuff;
                            }
                            // The strength percent bonus raises only the maximum. With Strength 12
                            // and 0.25, CeilToInt(3.0) = 3, so a 2-5 item becomes 2-8.
                            maxValue += Mathf.CeilToInt(character.Strength * equipment.StrengthBonusPercent);
                            break;
                        case StatBonusType.Damage:
                            minValue = equipment.MinDamage;
                            maxValue = equipment.MaxDamage;

                            // The damage percent bonus shifts both ends. With Damage 7 and 0.1,
                            // CeilToInt(0.7) = 1, so 1-3 becomes 2-4.
                            int percentBonus = Mathf.CeilToInt(character.Damage * equipment.DamageBonusPercent);

                            minValue += percentBonus;
                            maxValue += percentBonus;
                            break;
                        case StatBonusType.Armor:
                            // Armor takes only the item's own range, with no area or percent
                            // bonus.
                            minValue = equipment.MinArmor;
                            maxValue = equipment.MaxArmor;
                            break;
                    }

                    // The only case skipped is a range of exactly 0 to 0. Ranges such as 0-2, or a
                    // fixed non-zero value, still get a view.
                    if (minValue != maxValue || maxValue != 0)
                    {
                        BuffView buffView = buffViewHost.Add();
                        buffView.Name = equipment.GetName();
                        buffView.ValueCallout.Icon = LootFactory.GetIcon(statType);
                        buffView.MinValue = minValue;
                        buffView.MaxValue = maxValue;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Guarded by _interactable, so clicks during the attack, a flee or a finished fight do
    /// nothing. It also serves as the keyboard or controller action through DoSelectedAction.
    /// </summary>
    public void OnEnemyClicked()
    {
        if (_interactable)
        {
            _attackButton.SetActive(false);
            _predictionPanel.SetActive(false);

            // Stopping the entry coroutine keeps it from turning the selector arrow back on once
            // the characters finish moving.
            if (_charactersEnterCoroutine != null)
            {
                StopCoroutine(_charactersEnterCoroutine);
                _charactersEnterCoroutine = null;
            }

            StartCoroutine(DoAttack());
        }
    }

    /// <summary>
    /// Strength phase, then damage phase, then rewards. A tie skips damage and rewards, and both
    /// sides retreat. The sequence always ends with EndSequence.
    /// </summary>
    IEnumerator DoAttack()
    {
        _interactable = false;

        if (RollStarted != null)
        {
            RollStarted();
        }

        // hide offense and defense buffs during the strength roll

        _playerBuffsDamage.gameObject.SetActive(false);
        _playerBuffsArmor.gameObject.SetActive(false);
        _enemyBuffsDamage.gameObject.SetActive(false);
        _enemyBuffsArmor.gameObject.SetActive(false);
        _selectorArrow.SetActive(false);

        CalloutHost calloutHost = GameManager.Instance.HudCalloutHost;

        int playerStrength = 0;
        int playerBuff = 0;
        int enemyStrength = 0;
        int enemyBuff = 0;

        // Rerolls every 0.05 seconds for one second, about twenty ticks, as a visible spin. The
        // values from the last tick are the ones kept.
        float rollStartTime = Time.time;
        while (Time.time - rollStartTime < 1.0f)
        {
            SoundEffectsController.Play(SoundType.Roll2, 1.0f, 1.0f);
            // The integer Random.Range excludes its upper bound, so the +1 makes Strength itself a
            // possible roll.
            playerStrength = UnityEngine.Random.Range(0, _player.Strength + 1);
            _playerActionCallout.Text = playerStrength.ToString();
            playerBuff = _playerBuffsStrength.Roll();
            enemyStrength = UnityEngine.Random.Range(0, _enemy.Strength + 1);
            _enemyActionCallout.Text = enemyStrength.ToString();
            enemyBuff = _enemyBuffsStrength.Roll();

            yield return new WaitForSeconds(0.05f);
        }

        // Replaces the spun base values after the loop. With player Strength 6 and enemy Strength
        // 9, the player gets 6 and the enemy gets Range(0, 6), which is 0 to 5.
        if (ForcePlayerWin)
        {
            ForcePlayerWin = false;
            playerStrength = _player.Strength;
            enemyStrength = UnityEngine.Random.Range(0, Mathf.Min(playerStrength, _enemy.Strength + 1));
            _playerActionCallout.Text = playerStrength.ToString();
            _enemyActionCallout.Text = enemyStrength.ToString(); 
        }
       
        // The pulse marks the final buff values before they fly into the action callouts.
        for (int i = 0; i < _playerBuffsStrength.BuffViews.Count; i++)
        {
            _playerBuffsStrength.BuffViews[i].ValueCallout.Scaler.Pulse();
        }
        for (int i = 0; i < _enemyBuffsStrength.BuffViews.Count; i++)
        {
            _enemyBuffsStrength.BuffViews[i].ValueCallout.Scaler.Pulse();
        }
         
        SoundEffectsController.Play(SoundType.Roll1, 1.0f, 1.0f);

        yield return new WaitForSeconds(0.5f);

        // rolled, remove the buffs and add them to the stats

        for (int i = 0; i < _playerBuffsStrength.BuffViews.Count; i++)
        {
            // Each buff value flies to its side's action callout. After half a second the views
            // are cleared and their rolled values are added to the totals.
            _playerBuffsStrength.BuffViews[i].ValueCallout.MoveTo(_playerActionCallout.transform, Vector2.zero);
        }
        for (int i = 0; i < _enemyBuffsStrength.BuffViews.Count; i++)
        {
            _enemyBuffsStrength.BuffViews[i].ValueCallout.MoveTo(_enemyActionCallout.transform, Vector2.zero);
        }

        yield return new WaitForSeconds(0.5f);

        _playerBuffsStrength.Clear();
        _enemyBuffsStrength.Clear();

        playerStrength += playerBuff;
        enemyStrength += enemyBuff;

        _playerActionCallout.Text = playerStrength.ToString();
        _enemyActionCallout.Text = enemyStrength.ToString();

        // Unequal totals decide a winner. Equal totals fall to the else branch, where both sides
        // run back to their starts.
        if (playerStrength != enemyStrength)
        {
            #region Winner logic

            // These locals default to a player win and are swapped as a set when the enemy's total
            // is higher. The code below then follows one path for either winner.
            Character winner = _player;
            Character loser = _enemy;
            Callout winnerLifespanCallout = _playerLifespanCallout;
            Callout winnerActionCallout = _playerActionCallout;
            Callout loserActionCallout = _enemyActionCallout;
            Callout loserLifespanCallout = _enemyLifespanCallout;

            BuffViewHost winnerBuffs = _playerBuffsDamage;
            BuffViewHost loserBuffs = _enemyBuffsArmor;

            // run the attacker to the enemy

            Vector2 attackPos = _enemyTarget - new Vector2(_player.EventScale.x, 0.0f);
            // The attack spot set just above is one player-width left of the enemy's marker, and a
            // surviving loser runs back to its own start marker. If the enemy wins, both are
            // mirrored around the player's marker.
            Vector2 loserFleePos = _enemyStart;

            if (enemyStrength > playerStrength)
            {
                winner = _enemy;
                loser = _player;
                attackPos = _playerTarget + new Vector2(_enemy.EventScale.x, 0.0f);
                loserFleePos = _playerStart;
                winnerLifespanCallout = _enemyLifespanCallout;
                winnerActionCallout = _enemyActionCallout;
                loserActionCallout = _playerActionCallout;
                loserLifespanCallout = _playerLifespanCallout;
                winnerBuffs = _enemyBuffsDamage;
                loserBuffs = _playerBuffsArmor;

                if (!_enemy.IsBoss)
                {
                    _enemy.PlayVictory();
                }
                // Clip 4 plays on a loss. For a win, the integer Range(0, 3) picks clip 0, 1 or 2,
                // and a boss win uses clip 3.
                _stingerAudioSource.PlayOneShot(StingerClips[4]);
            }
            else
            {
                _player.PlayVictory();

                if (!_enemy.IsBoss)
                {
                    _stingerAudioSource.PlayOneShot(StingerClips[UnityEngine.Random.Range(0, 3)]);
                }
                else
                {
                    _stingerAudioSource.PlayOneShot(StingerClips[3]);
                }
            }

            #endregion

            #region Results logic

            _predictionPanel.SetActive(false);
            // The results banner and the prediction panel text both report the outcome from the
            // player's side.
            if (winner == _player)
            {
                _resultsText.text = I2.Loc.ScriptLocalization.Get("VICTORY!");
                _resultsText.color = _easyColor;

                _predictionText.color = _easyColor;
                _predictionText.text = I2.Loc.ScriptLocalization.Get("Combat/You Win!");
                _predictionTextScaler.Pulse();
            }
            else if (winner == _enemy)
            {
                _resultsText.text = I2.Loc.ScriptLocalization.Get("DEFEAT");
                _resultsText.color = _dangerColor;

                _predictionText.color = _dangerColor;
                _predictionText.text = I2.Loc.ScriptLocalization.Get("Combat/You Lose");
                _predictionTextScaler.Pulse();
            }
            else
            {
                _resultsText.text = I2.Loc.ScriptLocalization.Get("DRAW");

                _predictionText.color = _cautionColor;
                _predictionText.text = I2.Loc.ScriptLocalization.Get("Combat/Draw");
            }

            _resultsText.enabled = true;
            _resultsText.gameObject.GetComponent<Scaler>().Pulse();
            _resultsText.gameObject.GetComponent<Fader>().Fade(Fader.FadeDirection.In, 0.2f);
            #endregion

            #region Start next roll

            // Waits for the winner's strength pulse to finish, then turns the winner's callout
            // into a damage readout and the loser's into an armor readout.
            yield return winnerActionCallout.Scaler.Pulse();
            winnerActionCallout.Icon = LootFactory.GetIcon(StatBonusType.Damage);
            winnerActionCallout.Text = winner.Damage.ToString();
            loserActionCallout.Icon = LootFactory.GetIcon(StatBonusType.Armor);
            loserActionCallout.Text = loser.Armor.ToString();

            // add offense and defense buffs 
            _playerBuffsStrength.gameObject.SetActive(false);
            // Only the winner's damage buffs and the loser's armor buffs take part in the second
            // roll. The other hosts stay hidden.
            _enemyBuffsStrength.gameObject.SetActive(false);
            winnerBuffs.gameObject.SetActive(true);
            loserBuffs.gameObject.SetActive(true);

            int winnerDamage = winner.Damage;
            int winnerBuff = 0;
            int loserArmor = loser.Armor;
            int loserBuff = 0;

            // The one-second spin runs only if either host reports NeedsRoll. Otherwise each host
            // is rolled once with no animation.
            if (winnerBuffs.NeedsRoll() || loserBuffs.NeedsRoll())
            {
                rollStartTime = Time.time;
                while (Time.time - rollStartTime < 1.0f)
                {
                    // The base values are written back every tick, so the callouts show plain
                    // damage and armor while only the buff views change.
                    winnerActionCallout.Text = winnerDamage.ToString();
                    winnerBuff = winnerBuffs.Roll();
                    loserActionCallout.Text = loserArmor.ToString();
                    loserBuff = loserBuffs.Roll();

                    yield return new WaitForSeconds(0.05f);
                }
            }
            else
            {
                winnerBuff = winnerBuffs.Roll();
                loserBuff = loserBuffs.Roll();
            }

            for (int i = 0; i < winnerBuffs.BuffViews.Count; i++)
            {
                winnerBuffs.BuffViews[i].ValueCallout.Scaler.Pulse();
            }
            for (int i = 0; i < loserBuffs.BuffViews.Count; i++)
            {
                loserBuffs.BuffViews[i].ValueCallout.Scaler.Pulse();
            }

            yield return new WaitForSeconds(0.5f);
            
            // The fly-in and its half-second wait are skipped when neither side has buff views.
            if (winnerBuffs.BuffViews.Count > 0 || loserBuffs.BuffViews.Count > 0)
            {
                for (int i = 0; i < winnerBuffs.BuffViews.Count; i++)
                {
                    winnerBuffs.BuffViews[i].ValueCallout.MoveTo(winnerActionCallout.transform, Vector2.zero);
                }
                for (int i = 0; i < loserBuffs.BuffViews.Count; i++)
                {
                    loserBuffs.BuffViews[i].ValueCallout.MoveTo(loserActionCallout.transform, Vector2.zero);
                }

                yield return new WaitForSeconds(0.5f);

                winnerBuffs.Clear();
                loserBuffs.Clear();
            }

            // With damage 7 plus a buff of 2 against armor 3 plus 1, the totals are 9 and 4.
            winnerDamage += winnerBuff;
            winnerActionCallout.Text = winnerDamage.ToString();

            loserArmor += loserBuff;
            loserActionCallout.Text = loserArmor.ToString();

            #endregion

            // run the winner to the loser
            attackPos.y = winner.transform.position.y;

            // The attack spot took the winner's own height just above, so the charge stays
            // horizontal. The results banner is hidden before the attack.
            _resultsText.enabled = false;

            if (AttackStarted != null)
            {
                AttackStarted();
            }

            // Waits until the winner reaches the attack spot at speed 8 before the attack
            // animation starts.
            yield return RunCharacter(winner, attackPos, 8.0f);

            winner.PlayAttack();

            SoundEffectsController.PlayBossSound(_enemy.BossClass);

            yield return new WaitForSeconds(0.3f);

            SoundEffectsController.PlayRandomDmgSound();
            loser.PlayRecoil();
            _cameraShake.Shake(10.0f, 1.0f);

            // calculate and apply lifespan damage 

            int damage = -Mathf.Max(0, winnerDamage - loserArmor);

            // Lifespan damage is armor subtracted from damage, never below zero, stored as a
            // negative loot value. With totals 9 and 4 the loot is -5. With 4 and 9 it is 0.
            Loot damageLoot = LootFactory.Create(
               StatBonusType.Lifespan,
               damage
            );

            // The callout rises over the loser, flies to the loser's lifespan callout and shrinks.
            // Only then is the damage applied.
            Callout damageCallout = calloutHost.Add(damageLoot);
            damageCallout.Offset = Vector2.up * 2.0f;

            // Spawn damage callout

            yield return damageCallout.GrowUp(loser.transform);
            yield return new WaitForSeconds(0.1f);
            yield return damageCallout.MoveTo(loserLifespanCallout.transform, Vector2.up);
            yield return damageCallout.ShrinkDown(loserLifespanCallout.transform);

            // The damage is applied before any reward is computed, so the loser.Dead checks below
            // see the result of this hit.
            loser.ReceiveLoot(damageLoot);
            Destroy(damageCallout.gameObject);

            // reward fame with bonus for winning and killing           

            int fameLootAmount = loser.Strength * 10;

            // Base fame is ten per point of the loser's Strength, plus 200 for a boss. With
            // Strength 5, a win bonus of 0.2 and a kill bonus of 0.5, this gives 50 + 10 + 25 =
            // 85.
            if (loser.IsBoss)
            {
                fameLootAmount += 200;
            }

            int CombatWinFameBonusAmount = Mathf.RoundToInt(fameLootAmount * winner.Abilities.CombatWinFameBonus);
            int CombatKillFameBonusAmount = 0;

            // The kill bonus applies only when the damage just dealt left the loser dead.
            if (loser.Dead)
            {
                CombatKillFameBonusAmount = Mathf.RoundToInt(fameLootAmount * winner.Abilities.CombatKillFameBonus);
            }

            fameLootAmount += CombatWinFameBonusAmount + CombatKillFameBonusAmount;

            Loot fameGain = LootFactory.Create(StatBonusType.Fame, fameLootAmount);

            // The player's fame is animated through the HUD callout host. An enemy winner receives
            // it directly with no animation.
            if (winner == _player)
            {
                yield return calloutHost.GiveToPlayer(fameGain);

                if (loser.Dead && EnemyKilled != null)
                {
                    EnemyKilled();
                }
            }
            else
            {
                winner.ReceiveLoot(fameGain);
            }

            // if the winner has the steal ability, they steal some money from the loser
            if (winner.Abilities.StealPercent > 0.0f && loser.Money > 0)
            {
                // The stolen amount is a share of the loser's money, capped at all of it and
                // rounded. With Money 37 and 0.1: 3.7 rounds to 4.
                int stolenMoneyValue = Mathf.RoundToInt(Mathf.Min(loser.Money, loser.Money * winner.Abilities.StealPercent));
                StatBonus stolenMoney = LootFactory.Create(StatBonusType.Money, stolenMoneyValue);

                loser.RemoveLoot(stolenMoney);
                
                if (winner == _player)
                {
                    yield return calloutHost.GiveToPlayer(stolenMoney, loser.transform);
                }
                else
                {
                    Callout moneyCallout = calloutHost.Add(stolenMoney);

                    yield return moneyCallout.GrowUp(loser.transform);
                    SoundEffectsController.PlayStatBonusSound(stolenMoney);
                    yield return moneyCallout.Scaler.Pulse();

                    yield return moneyCallout.MoveTo(winner.transform, new Vector2(0.0f, 1.0f));
                    yield return moneyCallout.ShrinkDown(winner.transform);

                    winner.ReceiveLoot(stolenMoney);
                }
            }

            // if the winner has the life steal ability, they steal lifespan from the loser
            if (winner.Abilities.LifeStealValue > 0)
            {
                // Life steal is a flat amount, not a share. It is removed from the loser and given
                // to the winner, with the same animation split as money.
                int lifeSteal = winner.Abilities.LifeStealValue;
                StatBonus stolenLife = LootFactory.Create(StatBonusType.Lifespan, lifeSteal);

                loser.RemoveLoot(stolenLife);

                if (winner == _player)
                {
                    yield return calloutHost.GiveToPlayer(stolenLife, loser.transform);
                }
                else
                {
                    Callout lifeCallout = calloutHost.Add(stolenLife);

                    yield return lifeCallout.GrowUp(loser.transform);
                    SoundEffectsController.PlayStatBonusSound(stolenLife);
                    yield return lifeCallout.Scaler.Pulse();

                    yield return lifeCallout.MoveTo(winner.transform, new Vector2(0.0f, 1.0f));
                    yield return lifeCallout.ShrinkDown(winner.transform);

                    winner.ReceiveLoot(stolenLife);
                }
            }

            // A surviving loser runs back at speed 8 and, if it has a controller, prepares to
            // flee. A dead loser is left where it fell.
            if (!loser.Dead)
            {
                RunCharacter(loser, loserFleePos, 8.0f);
                if (loser.Controller != null)
                {
                    loser.Controller.PrepareFlee();
                }
            }

            // Holds the end of the sequence until every running character has stopped.
            while (_movingCount > 0)
            {
                yield return null;
            }
        }
        else
        {
            // On a tie, neither side takes damage or gains reward. Both run back to their starts
            // and both controllers prepare to flee.
            RunCharacter(_player, _playerStart, 8.0f);
            RunCharacter(_enemy, _enemyStart, 8.0f);
            if (_player.Controller != null)
            {
                _player.Controller.PrepareFlee();
            }
            if (_enemy.Controller != null)
            {
                _enemy.Controller.PrepareFlee();
            }
        }

        // Reached by both the decided-fight path and the tie path.
        EndSequence();
    }

    /// <summary>
    /// The event fires on every click, even when fleeing is not allowed or another action is
    /// already running. The flee itself needs both _interactable and PlayerCanFlee.
    /// </summary>
    public void OnExitSignClicked()
    {
        if (ExitSignClicked != null)
        {
            ExitSignClicked();
        }

        if (_interactable && PlayerCanFlee)
        {
            SoundEffectsController.PlayRandomFootStepSound();

            _interactable = false;
            _selectorArrow.SetActive(false);
            StartCoroutine(DoPlayerFlee());
        }
    }

    /// <summary>
    /// The player runs back to the start at speed 16. The negative fame loot built in StartSequence
    /// is then animated from the exit sign, and the sequence ends once that finishes.
    /// </summary>
    IEnumerator DoPlayerFlee()
    {
        if (_player.Controller != null)
        {
            _player.Controller.PrepareFlee();
        }
        RunPlayer(_playerStart, 16.0f);

        yield return GameManager.Instance.HudCalloutHost.GiveToPlayer(_fleeFameLossLoot, _fleeFameLossCallout.transform);

        EndSequence();
    }

    /// <summary>
    /// A dead enemy is not moved back. A living one gets the parent, position, layer, sorting and
    /// facing saved in PlaySequence.
    /// </summary>
    protected override void CleanUp()
    {
        base.CleanUp();

        PlayerCanFlee = true;

        if (!_enemy.Dead)
        {
            MoveCharacterBackToWorld(_enemy, _enemyWorldParent, _enemyWorldPos, _enemyWorldLayer,
                _enemyWorldSortingLayerID, _enemyWorldSortingOrder, _enemyWorldFacingLeft);
        }
    }

    /// <summary>
    /// Removes every subscriber from AttackStarted and RollStarted by walking each invocation list,
    /// so the next combat starts with no handlers on those two events.
    /// </summary>
    public override void ResetEvents()
    {
        base.ResetEvents();
        if (AttackStarted != null)
        {
            foreach (System.Delegate item in AttackStarted.GetInvocationList())
            {
                AttackStarted -= (Action)item;
            }
        }

        if (RollStarted != null)
        {
            foreach (System.Delegate item in RollStarted.GetInvocationList())
            {
                RollStarted -= (Action)item;
            }
        }
    }

    /// <summary>
    /// Routes the generic selection input to the same guarded handler as a click on the enemy.
    /// </summary>
    public override void DoSelectedAction()
    {
        OnEnemyClicked();
    }

}
