/*
 * Runs a town visit as a scripted scene in which the player walks between up to three mate slots
 * and the town building, inspects each mate's requirement, flees through the exit sign, or
 * confirms a mate by clicking the selected slot a second time. Confirming a mate who is in love
 * plays a fame celebration, copies the current hero into a retired hero, resets the player as the
 * next generation and opens the mating card game. Closing that game's panel starts the
 * new-generation scene, which ends the sequence. StartSequence must run before PlaySequence,
 * because it binds the host town and lays out the mates. CleanUp returns the remaining mates to
 * the town and destroys the retired hero and the chosen mate.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;

// Subclass of EventSequence, manages presentation of Town as Event
public class TownEvent : EventSequence
{
	// All
	private Town _hostTown;

	// Positions, etc.
	private Vector2 _playerWait;
	/// <summary>
	/// World positions where the mates stand, one per option slot. Initialize sets each one to the
	/// option rect's center, shifted down by an eighth of the rect's height.
	/// </summary>
	private Vector2[] _optionPositions;
	/// <summary>
	/// World points the player runs to beside each slot: the option rect's lower-left corner,
	/// offset by -0.5 in x and 1.2 in y.
	/// </summary>
	private Vector2[] _optionPosTargets;

	// HUD
	private Transform _bottomRow;
	private Transform _center;
	private Text _titleText;

	private Text _youHaveText;
	private Text _requiredText;

	private Image _buildingImage;
	/// <summary>
	/// Player's stop point at the building: the building's position moved 1 unit left, at the same
	/// height as the player's start.
	/// </summary>
	private Vector2 _buildingTarget;
	private Scaler _buildingScaler;

	private Text _yearsLaterText;

	private Callout _playerLifespanCallout;
	private Callout _playerStatCallout;
	private Callout _mateReqCallout;

	/// <summary>
	/// Heart markers for each slot, shown in StartSequence only for mates who are in love.
	/// </summary>
	private Callout[] _mateHeartCallouts;
	/// <summary>
	/// StartNewGeneration enables slot 1 or slot 2 when the retired hero or the chosen mate,
	/// respectively, is missing or dead.
	/// </summary>
	private Image[] _optionGravestones;

	// Selection
	private Image[] _mateHighlights;
	/// <summary>
	/// Flag for each slot, set in StartSequence. It is true when the player already holds that
	/// mate's required loot or the town has a monument. DoMateChosen reads it to choose between a
	/// mating and a rejection.
	/// </summary>
	private bool[] _mateInLove;

	private MateInfoView _mateInfoView;
	private TownInfoView _townInfoView;

	/// <summary>
	/// Holds the current walk, exit or choice routine. Each starter stops the stored one first, so
	/// a new action replaces the one in progress instead of running beside it.
	/// </summary>
	private Coroutine _playerOptionCoroutine;
	/// <summary>
	/// -1 means nothing is selected, 0 to 2 a mate slot, and 3 the building.
	/// </summary>
	private int _selectedOption = -1;

	// Post-mating
	private Hero _retiredPlayer;
	/// <summary>
	/// Taken out of the town's mate list when chosen, so CleanUp destroys it instead of handing it
	/// back to the town.
	/// </summary>
	private Hero _chosenMate;
	private GameObject _fameResultsUI;

	// Matching Game
	private MatingGame _matingGame;

	// Screen Fader
	private ScreenFader _fader;

	// HUD Callout Host
	private CalloutHost _hudCalloutHost;

	// Mating Stinger
	private AudioSource _stingerAudioSource;
	/// <summary>
	/// PlayMatingStinger indexes this array from 0 to 4 by fame band, so it needs five clips.
	/// </summary>
	public AudioClip[] StingerClips;


	public Sprite BuildingSprite
	{
		get { return _buildingImage.sprite; }
		set
		{
			_buildingImage.sprite = value;
			// A null sprite also hides the image, so a town type without an event sprite shows no
			// building.
			_buildingImage.enabled = value != null;
		}
	}

	public Transform MatingGameTransform
	{
		get { return _matingGame.transform; }
	}

	/// <summary>
	/// Checked by OnExitSignClicked. CleanUp sets it back to true for the next visit.
	/// </summary>
	public bool PlayerCanFlee { get; set; }

	// All
	public event Action MateChosen;
	public event Action MatingGameStarted;
	public event Action NewGenerationStarted;
	public event Action ExitSignClicked;

	/// <summary>
	/// Caches only scene references here. Positions that depend on the layout are read later, in
	/// Initialize.
	/// </summary>
	protected override void Awake()
	{
		// Get references
		base.Awake();

		_buildingImage = _letterbox.Find("Building").GetComponent<Image>();
		_buildingScaler = _buildingImage.GetComponent<Scaler>();
		_yearsLaterText = _letterbox.Find("16 Years Later").GetComponent<Text>();

		// Set "Items Referenced" properties
		_hudCalloutHost = GameManager.Instance.HudCalloutHost;
		_fader = GameManager.Instance.ScreenFader;

		// Set local properties
		_mateInfoView = GetComponentInChildren<MateInfoView>();
		_townInfoView = GetComponentInChildren<TownInfoView>();
		PlayerCanFlee = true;

		// Get Mate Stinger AudioSource
		_stingerAudioSource = GetComponent<AudioSource>();
	}

	protected override void Initialize()
	{
		base.Initialize();

		// Positions
		Vector3[] corners = new Vector3[4];
		((RectTransform)_letterbox.Find("PlayerWait")).GetWorldCorners(corners);
		// GetWorldCorners starts at the lower-left corner, so corners[0] is the rect's lower-left
		// point in world space.
		_playerWait = corners[0];

		RectTransform[] optionTransforms = { _letterbox.Find("Option1").GetComponent<RectTransform>(),
			_letterbox.Find("Option2").GetComponent<RectTransform>(), _letterbox.Find("Option3").GetComponent<RectTransform>() };
		_optionPositions = new Vector2[optionTransforms.Length];
		_optionPosTargets = new Vector2[optionTransforms.Length];

		_mateHeartCallouts = new Callout[optionTransforms.Length];
		_mateHighlights = new Image[optionTransforms.Length];
		_optionGravestones = new Image[optionTransforms.Length];
		_mateInLove = new bool[optionTransforms.Length];

		// Example: an option rect 80 units high and centered at local (0,0) puts the mate at local
		// (0,-10). The player's target is half a unit left of, and 1.2 above, the rect's
		// lower-left corner.
		for (int i = 0; i < optionTransforms.Length; i++)
		{
			optionTransforms[i].GetWorldCorners(corners);
			_optionPosTargets[i] = (Vector2)corners[0] + new Vector2(-0.5f, 1.2f);

			Rect rect = optionTransforms[i].rect;
			Vector2 localCenter = rect.center - new Vector2(0f, rect.height / 8f);
			_optionPositions[i] = optionTransforms[i].TransformPoint(localCenter);

			_mateHeartCallouts[i] = optionTransforms[i].GetComponentInChildren<Callout>();
			_mateHighlights[i] = optionTransforms[i].Find("Highlight").GetComponent<Image>();
			_optionGravestones[i] = optionTransforms[i].Find("Gravestone").GetComponent<Image>();
		}

		// HUD components
		Transform hud = transform.Find("HUD");
		Transform topRow = hud.Find("TopRow");
		_bottomRow = hud.Find("BottomRow");

		// The first callout found under the bottom row, in hierarchy order, is used as the
		// lifespan display.
		Callout[] bottomRowCallouts = _bottomRow.GetComponentsInChildren<Callout>();
		_playerLifespanCallout = bottomRowCallouts[0];

		Transform left = _bottomRow.Find("Left");
		Transform leftMid = _bottomRow.Find("LeftMid");

		_youHaveText = leftMid.Find("Mate_Requirement_Hero").Find("YouHaveText").GetComponent<Text>();
		_requiredText = _bottomRow.Find("RightMid").Find("Mate_Requirement_Mate").Find("MateRequirementText").GetComponent<Text>();

		_center = topRow.Find("Center");
		_titleText = _center.GetComponentInChildren<Text>();

		Slider slider = left.GetComponentInChildren<Slider>();
		// The slider's range is fixed to the lifespan the player has when the event is
		// initialized.
		slider.maxValue = _player.Life.Lifespan;

		// Player display
		DataBinding.SetSourceInChildren(left, _player);

		// Mate requirements
		_playerStatCallout = leftMid.GetComponentInChildren<Callout>();

		Transform rightMid = _bottomRow.Find("RightMid");
		_mateReqCallout = rightMid.GetComponentInChildren<Callout>();

		// Town
		_buildingTarget = _buildingImage.transform.position;
		_buildingTarget.x += -1f;
		_buildingTarget.y = _playerStart.y;

		// Fame Results
		_fameResultsUI = hud.Find("FameResults").gameObject;
		// The results panel is bound to the player, so the fame it shows follows the player's
		// values. It stays hidden until a mating happens.
		DataBinding.SetSourceInChildren(_fameResultsUI.transform, _player);
		_fameResultsUI.SetActive(false);

		// Mating Game
		_matingGame = hud.Find("MatingGameUI").GetComponent<MatingGame>();
		_matingGame.CalloutTarget = _buildingImage.transform;
	}

	/// <summary>
	/// Prepares the scene for the given source, which is expected to be a Town because its members
	/// are read directly after the cast.
	/// </summary>
	public override void StartSequence(IActionable source)
	{
		base.StartSequence(source);

		_yearsLaterText.enabled = false;

		// Update player
		_player.ReportPropertyValues();

		_hostTown = _source as Town;
		_bottomRow.gameObject.SetActive(true);
		_center.gameObject.SetActive(true);
		_youHaveText.enabled = true;
		_requiredText.enabled = true;

		// For example, a level 3 town shows its name followed by [Level 3], with the word Level
		// localized.
		_titleText.text = _hostTown.GetName() + " [" + I2.Loc.ScriptLocalization.Get("Level") + " " + _hostTown.Level + "]";

		BuildingSprite = _hostTown.TownType.EventSprite;

		SetBackgroundSprites(_hostTown.HostWorldArea.Skin.TownBackground);

		// Setup Mates
		for (int i = 0; i < 3; i++)
		{
			// The loop always covers all three slots. A slot with a mate places it at its option
			// position facing left and sets its heart; a slot without one only hides the heart.
			if (i < _hostTown.Mates.Count && _hostTown.Mates[i] != null)
			{
				_hostTown.Mates[i].gameObject.SetActive(true);
				_hostTown.Mates[i].transform.localPosition = transform.InverseTransformPoint(_optionPositions[i]);
				_hostTown.Mates[i].FacingLeft = true;
				MoveCharacterIntoEvent(_hostTown.Mates[i]);

				// Check for "love"
				_mateInLove[i] = _player.HasLoot(_hostTown.Mates[i].GetMateRequirement(_player)) || _hostTown.HasMonument;
				_mateHeartCallouts[i].gameObject.SetActive(_mateInLove[i]);
			}
			else
			{
				_mateHeartCallouts[i].gameObject.SetActive(false);
			}

			_mateHighlights[i].enabled = false;
			_optionGravestones[i].enabled = false;
		}

		_selectedOption = -1;

		_mateReqCallout.gameObject.SetActive(false);
		_playerStatCallout.gameObject.SetActive(false);

		_mateInfoView.gameObject.SetActive(false);
		_townInfoView.gameObject.SetActive(true);
		_townInfoView.TargetTown = _hostTown;

		// Set AudioSource volume
		_stingerAudioSource.volume = SettingsMenu.SfxVolume;
	}

	/// <summary>
	/// Clears the selection and any earlier chosen mate before the visit begins.
	/// </summary>
	public override void PlaySequence()
	{
		_selectedOption = -1;

		_chosenMate = null;

		// With mates present, slot 0 is selected as if it were clicked, which walks the player
		// there. That click only takes effect while the event is interactable and slot 0 holds a
		// mate.
		if (_hostTown.Mates.Count > 0)
		{
			_player.transform.position = _playerStart;

			OnOptionClicked(0);
		}
		else
		{
			RunPlayer(_playerStart, _playerWait, 16f);
		}
	}

	/// <summary>
	/// ExitSignClicked fires on every click, even when fleeing is blocked. The walk out only starts
	/// while the event is interactable and PlayerCanFlee is true.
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

			// Clearing the selection makes a later DoSelectedAction do nothing.
			_selectedOption = -1;

			if (_playerOptionCoroutine != null)
			{
				StopCoroutine(_playerOptionCoroutine);
			}
			_playerOptionCoroutine = StartCoroutine(DoPlayerExit());
		}
	}

	protected override void CleanUp()
	{
		base.CleanUp();

		PlayerCanFlee = true;

		// Repurpose mates
		for (int i = 0; i < _hostTown.Mates.Count; i++)
		{
			if (_hostTown.Mates[i] != null)
			{
				// Each mate is re-parented to the town with its world position kept, then hidden
				// so the next visit can show it again. The chosen mate is no longer in this list
				// and is destroyed below instead.
				_hostTown.Mates[i].transform.SetParent(_hostTown.transform, true);
				_hostTown.Mates[i].gameObject.SetActive(false);
			}
		}

		// Retired player and mate
		if (_retiredPlayer != null)
		{
			Destroy(_retiredPlayer.gameObject);
		}

		if (_chosenMate != null)
		{
			Destroy(_chosenMate.gameObject);
		}
	}

	/// <summary>
	/// Walks the player back to the entry point, then ends the sequence.
	/// </summary>
	private IEnumerator DoPlayerExit()
	{
		yield return RunPlayer(_playerStart, 16f);

		EndSequence();
	}

	public void OnOptionClicked(int index)
	{
		// Index 3 means the building. Indices 0 to 2 are mates and only count when the town has
		// a mate in that slot. A second click on the mate already selected confirms the choice.
		if (_interactable && (index < _hostTown.Mates.Count && _hostTown.Mates[index] != null || index == 3))
		{
			// A new target clears the old selection's highlight or town view, shows the matching
			// info panel and requirement callouts, then walks the player there.
			if (_selectedOption != index)
			{
				SoundEffectsController.PlayRandomFootStepSound();

				if (_selectedOption == 3)
				{
					_townInfoView.gameObject.SetActive(false);
				}
				else if (_selectedOption >= 0 && _selectedOption < 3)
				{
					_mateHighlights[_selectedOption].enabled = false;
					_mateInfoView.TargetMate = null;
				}

				_selectedOption = index;

				if (_selectedOption == 3)
				{
					_mateInfoView.gameObject.SetActive(false);
					_townInfoView.gameObject.SetActive(true);

					_playerStatCallout.gameObject.SetActive(false);
					_mateReqCallout.gameObject.SetActive(false);

					_youHaveText.enabled = false;
					_requiredText.enabled = false;

					_buildingScaler.Pulse();
					SoundEffectsController.Play(SoundType.EnterHouse);
				}
				else if (_selectedOption >= 0 && _selectedOption < 3)
				{
					_mateInfoView.gameObject.SetActive(true);
					_townInfoView.gameObject.SetActive(false);

					_mateHighlights[_selectedOption].enabled = true;
					_mateInfoView.TargetMate = _hostTown.Mates[_selectedOption];

					// Update mate requirement info
					_youHaveText.enabled = true;
					_requiredText.enabled = true;

					// Check for Monument
					if (_hostTown.HasMonument)
					{
						// Display nothing for mate requirement
						StatBonus nothing = LootFactory.Create(StatBonusType.None, 0);
						// With a monument, the requirement callout is filled with an empty stat
						// bonus but kept hidden, and the player side shows the monument icon
						// instead of a stat.
						_mateReqCallout.Icon = nothing.CalloutIcon;
						_mateReqCallout.Text = nothing.Value.ToString();

						_mateReqCallout.gameObject.SetActive(false);

						// Display Monument for player stat
						_playerStatCallout.Icon = NodeFactory.GetIcon(NodeType.Monument);
						_playerStatCallout.Text = null;

						_playerStatCallout.gameObject.SetActive(true);
					}
					else
					{
						Loot mateRequirement = _hostTown.Mates[_selectedOption].GetMateRequirement(_player);
						// Used only in the equipment case, to decide whether to show the player's
						// matching item.
						bool hasMateRequirement = _player.HasLoot(mateRequirement);

						_mateReqCallout.Icon = mateRequirement.CalloutIcon;
						_mateReqCallout.gameObject.SetActive(true);

						// Example: a Strength 40 requirement shows the player's current Strength
						// on the left and 40 on the right.
						StatBonus mateRequirementBonus = mateRequirement as StatBonus;
						if (mateRequirementBonus != null)
						{
							// Mate requirement is Stat-based

							// Update player stat
							_playerStatCallout.Icon = mateRequirementBonus.CalloutIcon;
							_playerStatCallout.Text = _player.GetStat(mateRequirementBonus.Type).ToString();

							_playerStatCallout.gameObject.SetActive(true);

							// Update mate requirement stat
							_mateReqCallout.Text = mateRequirementBonus.Value.ToString();
						}
						else
						{
							// Mate requirement is Equipment-based
							Equipment mateRequirementEquipment = mateRequirement as Equipment;
							// If the player owns the item, its icon is shown on the player side;
							// otherwise the player callout is hidden. The requirement callout
							// shows only the item icon, with no text.
							if (mateRequirementEquipment != null)
							{
								// Update player Equipment icon
								if (hasMateRequirement)
								{
									_playerStatCallout.Icon = mateRequirementEquipment.CalloutIcon;
								}
								_playerStatCallout.Text = null;

								_playerStatCallout.gameObject.SetActive(hasMateRequirement);

								// Update mate requirement stat
								_mateReqCallout.Text = null;
							}
						}
					}
				}
				else
				{
					_mateInfoView.gameObject.SetActive(false);
					_townInfoView.gameObject.SetActive(false);

					_playerStatCallout.gameObject.SetActive(false);
					_mateReqCallout.gameObject.SetActive(false);

					_youHaveText.enabled = false;
					_requiredText.enabled = false;
				}

				// Move Player to selected option
				RunToSelectedOption();
			}
			else if (_selectedOption >= 0 && _selectedOption < 3)
			{
				// Clicked selected option
				StartMateChosen();
			}
		}
	}

	private void RunToSelectedOption()
	{
		if (_playerOptionCoroutine != null)
		{
			StopCoroutine(_playerOptionCoroutine);
		}
		_playerOptionCoroutine = StartCoroutine(DoRunToSelectedOption());
	}

	/// <summary>
	/// The target is the building point, the selected mate's target point, or the wait point when
	/// no valid selection exists. Once there, the player turns to face right.
	/// </summary>
	private IEnumerator DoRunToSelectedOption()
	{
		Vector2 targetPos;
		if (_selectedOption == 3)
		{
			targetPos = _buildingTarget;
		}
		else if (_selectedOption >= 0 && _selectedOption < _hostTown.Mates.Count)
		{
			_hostTown.Mates[_selectedOption].FacingLeft = true;

			targetPos = _optionPosTargets[_selectedOption];
		}
		else
		{
			targetPos = _playerWait;
		}

		yield return RunPlayer(targetPos, 12f);

		// Make player face right
		_player.FacingLeft = false;
	}

	private void StartMateChosen()
	{
		if (_playerOptionCoroutine != null)
		{
			StopCoroutine(_playerOptionCoroutine);
		}
		_playerOptionCoroutine = StartCoroutine(DoMateChosen());
	}

	/// <summary>
	/// Handles a confirmed choice. A mate in love leads to the celebration, the handover to the
	/// next generation and the mating game. Any other mate turns toward the player, who recoils and
	/// waits half a second.
	/// </summary>
	private IEnumerator DoMateChosen()
	{
		if (_selectedOption >= 0 && _selectedOption < _hostTown.Mates.Count)
		{
			// Let listeners know a mate has been chosen
			if (MateChosen != null)
			{
				MateChosen();
			}

			_player.Moving = false;
			_player.FacingLeft = false;

			// Snaps the player onto the slot's target, so the scene starts from a fixed spot even
			// if the walk there was cut short.
			_player.transform.position = _optionPosTargets[_selectedOption];
			_hostTown.Mates[_selectedOption].FacingLeft = true;

			if (_mateInLove[_selectedOption])
			{
				// Block interaction
				_interactable = false;

				// Disable highlight
				_mateHighlights[_selectedOption].enabled = false;

				// Set the chosen mate
				_chosenMate = _hostTown.Mates[_selectedOption];
				// Removing the mate from the town's list keeps it out of the runaway loop below
				// and makes CleanUp destroy it instead of returning it to the town.
				_hostTown.Mates.Remove(_chosenMate);
				// Raises the mate's draw order by 30 so it stays in front of the others during the
				// celebration.
				_chosenMate.Renderer.SortingOrder += 30;

				// Fade out the music before the stinger will play
				StartCoroutine(GameManager.Instance.FadeMusic(0.5f, GameManager.Fade.Out));

				// Mates and player display victory
				_player.PlayVictory();
				_chosenMate.PlayVictory();

				// Other mates run away

				for (int i = 0; i < _hostTown.Mates.Count; i++)
				{
					RunCharacter(_hostTown.Mates[i], _playerStart, 8f);
				}

				for (int i = 0; i < _mateHeartCallouts.Length; i++)
				{
					_mateHeartCallouts[i].gameObject.SetActive(false);
				}

				// If the town has an extra matingFame bonus, give it
				if (_hostTown.MatingFameBonus > 0)
				{
					_hudCalloutHost.GiveToPlayer(LootFactory.Create(StatBonusType.Fame, _hostTown.MatingFameBonus));
				}

				// Wait a second
				yield return new WaitForSeconds(1f);

				// Give bonus fame for the Difficulty of the Mate
				if (_chosenMate.MateDifficulty >= 2)
				{
					// Mates of difficulty 2 or more add their own fame bonus, followed by a
					// one-second pause.
					float difficultyFameAmount = _chosenMate.MatingBonusAmount();
					_hudCalloutHost.GiveToPlayer(LootFactory.Create(StatBonusType.Fame, difficultyFameAmount));
					yield return new WaitForSeconds(1f);
				}

				// Play stinger
				PlayMatingStinger(_player.Fame);

				// Mate runs into Town
				RunCharacter(_chosenMate, _buildingTarget, 5f);

				yield return RunPlayer(_buildingTarget, 5f);

				// Alphas
				float alpha = 1f;
				float startTime = Time.time;

				// Pre-fade results
				Image fameResultsImage = _fameResultsUI.GetComponent<Image>();
				Color fameColor = fameResultsImage.color;
				fameColor.a = 0f;
				fameResultsImage.color = fameColor;

				// The second Text under the results panel gets the fame with group separators, for
				// example 12,345, followed by the localized fame suffix.
				_fameResultsUI.GetComponentsInChildren<Text>()[1].text = string.Empty + String.Format("{0:n0}", _player.Fame) + I2.Loc.ScriptLocalization.Get("_Fame!");

				_fameResultsUI.SetActive(true);

				// Check / Report External Leaderboards
				if (Platform.Instance)
				{
					Platform.Instance.CheckAndUpdateLeaderboardScore(_player.Fame);

					// Check Achievements
					Platform.Instance.CheckAchievementConditions();
				}

				bool townHasBounced = false;

				// Fade to new generation and results fame screen

				while (alpha > 0f)
				{
					yield return null;

					// Lerp clamps t, so alpha falls from 1 to 0 over half a second and the loop
					// then ends. The building pulses once when alpha first reaches 0.4, about 0.3
					// seconds in, and the HUD rows shrink vertically with the same alpha.
					float t = (Time.time - startTime) / 0.5f;

					alpha = Mathf.Lerp(1f, 0f, t);

					if (!townHasBounced && alpha <= 0.4f)
					{
						_buildingScaler.Pulse();
						SoundEffectsController.Play(SoundType.EnterHouse);
						townHasBounced = true;
					}

					// Fade out both characters and the rest of the UI
					_player.Renderer.Alpha = alpha;
					_chosenMate.Renderer.Alpha = alpha;

					fameColor.a = 1f - alpha;
					fameResultsImage.color = fameColor;

					_center.localScale = new Vector3(1f, alpha, 1f);
					_bottomRow.localScale = new Vector3(1f, alpha, 1f);
				}

				_bottomRow.gameObject.SetActive(false);
				_center.gameObject.SetActive(false);

				// Scales are restored after the rows are hidden, so they appear at full size the
				// next time they are shown.
				_center.localScale = new Vector3(1f, 1f, 1f);
				_bottomRow.localScale = new Vector3(1f, 1f, 1f);

				_fameResultsUI.GetComponent<Scaler>().Pulse();
				_fameResultsUI.GetComponentInChildren<Text>().GetComponent<Scaler>().Pulse();

				// Wait for a few seconds to show results
				yield return new WaitForSeconds(4f);

				GameManager.Instance.ChangeMusicToTheme(GameManager.MusicChangeType.NewGeneration);

				// Fade to black for new generation
				_fader.Color = Color.clear;
				yield return _fader.FadeTo(Color.black, 1f);

				// Hide callouts and results UI
				_playerStatCallout.gameObject.SetActive(false);
				_mateReqCallout.gameObject.SetActive(false);
				_fameResultsUI.SetActive(false);

				// Set up new generation
				_retiredPlayer = CharacterFactory.CreateHero(CharacterType.All);
				// The retired hero is a new hero given the player's rig, birth year, lifespan and
				// traits. This copying must happen before _player.Reset below wipes those values.
				_retiredPlayer.Rig.CopyRig(_player.Rig);

				// Inherit genetics
				_retiredPlayer.Life.BirthYear = _player.Life.BirthYear;
				_retiredPlayer.Life.Lifespan = _player.Life.Lifespan;
				_retiredPlayer.Trait1 = _player.Trait1;
				_retiredPlayer.Trait2 = _player.Trait2;

				// Hide items from retired player
				_retiredPlayer.Item1 = null;
				// Items are cleared from the copy, including the item sprites on its rig.
				_retiredPlayer.Item2 = null;
				_retiredPlayer.Rig.SetPart(CharacterRigPart.Item_Back, null);
				_retiredPlayer.Rig.SetPart(CharacterRigPart.Item_Front, null);

				// Transfer ownership
				_player.HomeTown.Owner = null;
				// The old home town was released on the line above. The host town now becomes the
				// player's home and records the player as its owner.
				_player.HomeTown = _hostTown;
				_hostTown.Owner = _player;

				// Set new generation of player
				_player.Reset();
				// The same player object continues as the child, born in the current year, with no
				// traits and a random look.
				_player.Trait1 = null;
				_player.Trait2 = null;
				_player.Life.BirthYear = GameManager.Instance.CurrentYear;
				CharacterFactory.RandomizeCharacter(_player, CharacterType.All);

				// For a Baby requirement, every copy of it is removed from the new player's loot,
				// repeating until RemoveLoot reports that nothing was removed, and no genes are
				// blended. Any other requirement blends genes from the retired hero and the mate.
				Equipment requiredEquipment = _chosenMate.MateRequirement as Equipment;
				if (requiredEquipment != null && requiredEquipment.Type == EquipmentType.Baby)
				{
					bool removed;
					do
					{
						removed = _player.RemoveLoot(_chosenMate.MateRequirement);
					} while (removed);
				}
				else
				{
					_player.BlendGenes(_retiredPlayer, _chosenMate);
				}

				// Make player invisible
				_player.Renderer.Alpha = 0f;

				// Open matching game
				OpenMatingGame();
			}
			else
			{
				// Face the Mate toward the player
				_hostTown.Mates[_selectedOption].FacingLeft = false;

				// Deny attempt

				// Player recoil
				_player.PlayRecoil();

				// Wait a bit
				yield return new WaitForSeconds(0.5f);
			}
		}
	}

	/// <summary>
	/// Example: fame 2500 plays clip 1, 7000 plays clip 3, and 10000 or more plays clip 4. Fame
	/// below 1000, including negative values, plays clip 0.
	/// </summary>
	private void PlayMatingStinger(int value)
	{
		if (value < 1000)
		{
			_stingerAudioSource.PlayOneShot(StingerClips[0]);
		}
		else if (value >= 1000 && value < 3000)
		{
			_stingerAudioSource.PlayOneShot(StingerClips[1]);
		}
		else if (value >= 3000 && value < 5000)
		{
			_stingerAudioSource.PlayOneShot(StingerClips[2]);
		}
		else if (value >= 5000 && value < 10000)
		{
			_stingerAudioSource.PlayOneShot(StingerClips[3]);
		}
		else if (value >= 10000)
		{
			_stingerAudioSource.PlayOneShot(StingerClips[4]);
		}
	}

	/// <summary>
	/// Sets up the card game from the town, the retired hero and the mate, then opens its panel
	/// over the black screen left by DoMateChosen.
	/// </summary>
	private void OpenMatingGame()
	{
		// Set available level cards and fortunes
		_matingGame.SetCardLoot(_hostTown, _retiredPlayer, _chosenMate);

		if (GameControl.Instance.Tutorial)
		{
			// Show 5 flippable cards for a tutorial
			_matingGame.FlipsRemaining = 5;
		}
		else
		{
			// Ensure lifespan / 10 isn't negative
			int lifespanBonus = Mathf.FloorToInt((_retiredPlayer.Life.RemainingLife - 15) / 10);
			// Example: 47 years of remaining life give (47-15)/10 = 3 extra flips, for a total of
			// 6 + the town's bonus + 3. With 10 years left the value is raised to 0, so no extra
			// flips are added.
			if (lifespanBonus < 0)
			{
				lifespanBonus = 0;
			}

			// Set flippable cards
			_matingGame.FlipsRemaining = 6 + _hostTown.BonusCardFlips + lifespanBonus;
		}

		_matingGame.SlidingPanel.Open = true;
		// Subscribed here and removed in MatingGameOpenChanged once the panel closes, so only the
		// first close after this mating starts the new generation.
		_matingGame.SlidingPanel.OpenChanged += MatingGameOpenChanged;

		// Enter last name (this is here instead of at the start of the next generation for
		// The in-between problem of when the player clicks things while the message box is still open)
		IconType iconType = IconType.Male;
		if (_player.Gender == Gender.Female)
		{
			iconType = IconType.Female;
		}
		MessageBox.Show(I2.Loc.ScriptLocalization.Get("Enter Hero Name"), string.Empty, MessageBox.CloseAndSetPlayerName, MessageBox.GetIcon(iconType), I2.Loc.ScriptLocalization.Get("Choose"));
		MessageBox.ShowNameInputPanel = true;

		// Fade in matching game
		_fader.FadeTo(Color.clear, 1f);

		// Start flipping
		_matingGame.DoAllRevealType();

		// Let listeners know mating game has started
		if (MatingGameStarted != null)
		{
			MatingGameStarted();
		}
	}

	private void MatingGameOpenChanged(bool open)
	{
		if (!open)
		{
			_matingGame.SlidingPanel.OpenChanged -= MatingGameOpenChanged;

			StartCoroutine(StartNewGeneration());
		}
	}

	/// <summary>
	/// Runs after the mating game closes. It advances the generation behind a black screen and
	/// places the player at the building, the retired hero in the middle slot and the mate in the
	/// right slot. It then plays the reunion and ends the sequence.
	/// </summary>
	private IEnumerator StartNewGeneration()
	{
		// Fade out matching game
		yield return _fader.FadeTo(Color.black, 1f);

		// Update game
		GameManager.Instance.AdvanceGeneration();

		// Set character positions and alignment
		MoveCharacterIntoEvent(_player);
		_player.transform.position = _buildingTarget;
		_player.Renderer.SortingOrder = 100;

		if (_retiredPlayer != null && !_retiredPlayer.Dead)
		{
			MoveCharacterIntoEvent(_retiredPlayer);
			_retiredPlayer.transform.position = _optionPositions[1];
			_retiredPlayer.FacingLeft = false;
			_retiredPlayer.Renderer.Alpha = 1f;
		}
		else
		{
			// A gravestone marks the middle slot when the retired hero is missing or dead.
			_optionGravestones[1].enabled = true;
		}

		if (_chosenMate != null && !_chosenMate.Dead)
		{
			_chosenMate.transform.position = _optionPositions[2];
			_chosenMate.FacingLeft = false;
			_chosenMate.Renderer.Alpha = 1f;
		}
		else
		{
			_optionGravestones[2].enabled = true;
		}

		_yearsLaterText.text = I2.Loc.ScriptLocalization.Get("16 Years Later...");
		_yearsLaterText.enabled = true;

		// Fade in the scene
		yield return _fader.FadeTo(Color.clear, 1f);

		// Face player to the town
		_player.FacingLeft = true;

		// Fade in happy family

		// Alphas
		float alpha = 0f;
		float startTime = Time.time;

		bool townHasBounced = false;

		// The same half-second fade as in the celebration, but reversed. The building pulses when
		// alpha first reaches 0.4.
		while (alpha < 1f)
		{
			yield return null;

			float t = (Time.time - startTime) / 0.5f;

			alpha = Mathf.Lerp(0f, 1f, t);

			if (!townHasBounced && alpha >= 0.4f)
			{
				_buildingScaler.Pulse();
				SoundEffectsController.Play(SoundType.EnterHouse);
				townHasBounced = true;
			}

			// Fade in the player
			_player.Renderer.Alpha = alpha;
		}

		// Wait a second
		yield return new WaitForSeconds(1f);

		// Character shows victory
		_player.PlayVictory();

		// Outside the tutorial, owned Golden and Chosen equipment pays out. The tutorial instead
		// grants 1000 money.
		if (!GameControl.Instance.Tutorial)
		{
			// Check if the player has Golden or Chosen equipment
			if (GiveGoldenAndChosenBonuses())
			{
				Debug.Log("Gave Golden and Chosen Bonus");
				// Wait to let it animate
				yield return new WaitForSeconds(1f);
			}
		}
		else
		{
			// Give tutuorial bonus
			_player.ReceiveLoot(LootFactory.Create(StatBonusType.Money, 1000));
		}

		// Report new technologies
		GameManager.Instance.GetTechTreeWindow().ReportNewTechnologies();

		yield return new WaitForSeconds(1f);

		// Let listeners know that a new generation has started
		if (NewGenerationStarted != null)
		{
			NewGenerationStarted();
		}

		// Change text to number of generations passed
		string genNumberString = string.Empty;
		// Builds the ordinal: generations 11 to 13 get th, and otherwise the last digit picks st,
		// nd or rd, so 22 gives 22nd and 24 gives 24th. Generation 0 is shown as 1st, and the
		// tutorial shows the localized Next.
		if (GameControl.Instance.Tutorial)
		{
			genNumberString = I2.Loc.ScriptLocalization.Get("Next");
		}
		else if (GameManager.Instance.CurrentGeneration == 0)
		{
			genNumberString = "1st";
		}
		else if ((GameManager.Instance.CurrentGeneration == 11))
		{
			genNumberString = "11th";
		}
		else if ((GameManager.Instance.CurrentGeneration == 12))
		{
			genNumberString = "12th";
		}
		else if ((GameManager.Instance.CurrentGeneration == 13))
		{
			genNumberString = "13th";
		}
		else if ((GameManager.Instance.CurrentGeneration % 10) == 1)
		{
			genNumberString = GameManager.Instance.CurrentGeneration + "st";
		}
		else if ((GameManager.Instance.CurrentGeneration % 10) == 2)
		{
			genNumberString = GameManager.Instance.CurrentGeneration + "nd";
		}
		else if ((GameManager.Instance.CurrentGeneration % 10) == 3)
		{
			genNumberString = GameManager.Instance.CurrentGeneration + "rd";
		}
		else
		{
			genNumberString = GameManager.Instance.CurrentGeneration + "th";
		}
		_yearsLaterText.GetComponent<Scaler>().Pulse();
		_yearsLaterText.text = genNumberString + I2.Loc.ScriptLocalization.Get("_Generation");

		yield return RunPlayer(_optionPosTargets[1], 4f);

		// Happy reunion
		_player.FacingLeft = false;
		_player.PlayVictory();

		if (_retiredPlayer != null && !_retiredPlayer.Dead)
		{
			_retiredPlayer.FacingLeft = true;
			_retiredPlayer.PlayVictory();
		}

		if (_chosenMate != null && !_chosenMate.Dead)
		{
			_chosenMate.FacingLeft = true;
			_chosenMate.PlayVictory();
		}

		// Check for bonuses from Legacy Milestones
		if (!GameControl.Instance.Tutorial)
		{
			// A milestone bonus is given every fifth generation, starting at 5.
			if (GameManager.Instance.CurrentGeneration % 5 == 0 && GameManager.Instance.CurrentGeneration >= 5)
			{
				GiveLegacyMilestoneBonus();
			}
		}

		// WaitForSeconds uses scaled time, so while the milestone box holds timeScale at 0, this
		// wait lasts until the box is closed.
		yield return new WaitForSeconds(2f);

		yield return RunPlayer(_playerStart, 4f);

		// Hide Years Later
		_yearsLaterText.enabled = false;

		EndSequence();
	}

	/// <summary>
	/// Pauses the game until the message box closes and grants 100 fame per generation, capped at
	/// 5000. For example, generation 15 gives 1500 and generation 60 gives 5000.
	/// </summary>
	protected void GiveLegacyMilestoneBonus()
	{
		Debug.Log("Giving Legacy Milestone Bonus");

		Time.timeScale = 0;

		string msg = string.Format(I2.Loc.ScriptLocalization.Get("Legacy Bonus Message"), GameManager.Instance.CurrentGeneration, Mathf.Clamp((GameManager.Instance.CurrentGeneration * 100), 0, 5000));
		MessageBox.Show(I2.Loc.ScriptLocalization.Get("Legacy Bonus"), msg, OnLegacyMilestoneClosed);

		// Give the player the bonus fame
		_hudCalloutHost.GiveToPlayer(LootFactory.Create(StatBonusType.Fame, Mathf.Clamp((GameManager.Instance.CurrentGeneration * 100), 0, 5000)));
	}

	public void OnLegacyMilestoneClosed()
	{
		Time.timeScale = 1;
	}

	/// <summary>
	/// Each Golden piece of equipment grants 30 Strength, 30 Lifespan and 3000 money, and each
	/// Chosen piece grants 50, 50 and 5000, so two such pieces pay out twice. Returns true when
	/// anything was granted, so the caller waits for the animation.
	/// </summary>
	protected bool GiveGoldenAndChosenBonuses()
	{
		Debug.Log("Giving Golden and Chosen Bonuses");

		bool animated = false;

		// Check for Golden and Chosen equipment
		for (int i = 0; i < _player.Equipment.Length; i++)
		{
			// Unity's object check skips empty or destroyed equipment slots.
			if (_player.Equipment[i])
			{
				// Check for Golden Type
				if (_player.Equipment[i].Type == EquipmentType.Golden)
				{
					// Give a 30-30-3k bonus
					_hudCalloutHost.GiveToPlayer(LootFactory.Create(StatBonusType.Strength, 30));
					_hudCalloutHost.GiveToPlayer(LootFactory.Create(StatBonusType.Lifespan, 30));
					_hudCalloutHost.GiveToPlayer(LootFactory.Create(StatBonusType.Money, 3000));

					animated = true;
				}
				// Check for Chosen Type
				else if (_player.Equipment[i].Type == EquipmentType.Chosen)
				{
					// Give a 50-50-5k bonus
					_hudCalloutHost.GiveToPlayer(LootFactory.Create(StatBonusType.Strength, 50));
					_hudCalloutHost.GiveToPlayer(LootFactory.Create(StatBonusType.Lifespan, 50));
					_hudCalloutHost.GiveToPlayer(LootFactory.Create(StatBonusType.Money, 5000));

					animated = true;
				}
			}
		}

		return animated;
	}

	/// <summary>
	/// Drops the subscribers of the three mating events. ExitSignClicked is not cleared here.
	/// </summary>
	public override void ResetEvents()
	{
		base.ResetEvents();

		MateChosen = null;
		MatingGameStarted = null;
		NewGenerationStarted = null;
	}

	/// <summary>
	/// Repeats a click on the selected mate, which confirms it. Nothing happens when the building
	/// or nothing is selected.
	/// </summary>
	public override void DoSelectedAction()
	{
		if (_selectedOption >= 0 && _selectedOption < 3)
		{
			OnOptionClicked(_selectedOption);
		}
	}
}
