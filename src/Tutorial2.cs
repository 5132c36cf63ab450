/*
 * Runs the second tutorial. Initialize attaches several independent listeners at once: arrival on
 * a build location, combat start, gaining an idol, a strength change after childhood, and a new
 * generation. Those tips can therefore appear in any order. The build-location branch then chains:
 * build a farm, a mate appears, a goal panel tracks Money until it reaches 1000, and two years
 * later a quest discovery action runs, followed by camera and player-tab prompts. Every combat is
 * forced to a player win, and the tutorial ends when a town sequence completes after a new
 * generation. OnDisable hides the goal panel, removes all listeners and sets the doom tower's
 * GenerationsToDoom to 15.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial2 : TutorialSequence
{

	/// <summary>
	/// Open only while the gold goal is unmet and no event view is showing; ShowGoalPanel and
	/// HideGoalPanel are the only places that set it.
	/// </summary>
	public SlidingPanel GoalPanel;
	public Sprite ItemSlotSprite;

	private CombatEvent _combatEvent;
	private TownEvent _townEvent;
	private TutorialTown _town;
	/// <summary>
	/// Set to the current year plus 2 when the first farm is built; quest discovery runs on the
	/// first year change at or after it.
	/// </summary>
	private int _questDiscoveryYear;
	private TutorialQuestDiscovery _tutorialQuestDiscovery;
	/// <summary>
	/// First child of the sidebar's "Tabs Panel"; clicking it ends the planning-ahead step and
	/// clears TutorialBusy.
	/// </summary>
	private Button _playerTab;
	private Transform _itemSlotTarget;



	public override void Initialize()
	{
		base.Initialize();

		// make forest give money (since the player may have little or no gold)
		List<Forest> forests = _worldArea.FindNodes<Forest>();
		for (int n = 0; n < forests.Count; n++)
		{
			forests[n].Loot = LootFactory.Create(StatBonusType.Money, 100);
		}

		// set all AI to be strength 5 so the game is winnable
		for (int c = 0; c < _worldArea.Characters.Count; c++)
		{
			// Unlike the first tutorial, every non-player character is set to strength 5, not only
			// the first.
			if(!(_worldArea.Characters[c] is Player))
				_worldArea.Characters[c].Strength = 5;
		}

		// get references
		_combatEvent = GameManager.Instance.EventView.GetEvent(EventType.Combat) as CombatEvent;
		_townEvent = GameManager.Instance.EventView.GetEvent(EventType.Town) as TownEvent;
		_town = _worldArea.Towns[0] as TutorialTown;

		// register for events
		_player.MoveComplete += OnPlayerMovedToBuildLocation;
		_combatEvent.SequenceStarted += OnCombatEventStarted;
		_player.PropertyChanged += OnPlayerGotIdol;
		_player.PropertyChanged += OnPlayerStrengthAndLifeStageChanged;
		_townEvent.NewGenerationStarted += OnNewGenerationStarted;

		_tutorialQuestDiscovery = GetComponent<TutorialQuestDiscovery>();
		// Found by hierarchy path; if "Tabs Panel" is missing, Find returns null and GetChild
		// throws.
		_playerTab = GameManager.Instance.Sidebar.transform.Find("Tabs Panel").GetChild(0).GetComponent<Button>();
		_itemSlotTarget = GameManager.Instance.Sidebar.GetLootTarget(LootFactory.Create(EquipmentType.Idol)).transform;

		// make sure doom tower does not spawn
		GameManager.Instance.CurrentGeneration = 0;


	}

	private void OnPlayerMovedToBuildLocation(Character player){
		// we want to wait until the player moved to an actual build location
		if(_player.HostNode is BuildLocation){
			_player.MoveComplete -= OnPlayerMovedToBuildLocation;

			MessageBox.Show(ScriptLocalization.Get("BUILD LOCATIONS"), ScriptLocalization.Get("BUILD LOCATIONS Message"), BuildLocationsMessageClosed, NodeFactory.GetIcon(NodeType.BuildLocation));
		}
	}

	private void BuildLocationsMessageClosed(){
		MessageBox.Closed -= BuildLocationsMessageClosed;

		// place arrow on farm button and prevent interaction
		_disallowedMessage = ScriptLocalization.Get("NOT YET! Build a farm first!");
		GameManager.Instance.ForcedPlayerTarget = _worldArea.GetNodeAt(_player.WorldAreaCoords + Direction.East + Direction.North); // keep mating path open
		GameManager.Instance.BuildBar.SlidingPanel.OpenChanged += OnBuildBarOpened;
		_worldArea.NodePlaced += OnNodeBuiltFarmCheck;

	}

	/// <summary>
	/// OpenChanged reports closing too; a close is ignored and the handler stays attached until the
	/// build bar actually opens.
	/// </summary>
	private void OnBuildBarOpened(bool open){
		if(open){
			GameManager.Instance.BuildBar.SlidingPanel.OpenChanged -= OnBuildBarOpened;
			_targetArrow.gameObject.SetActive(true);
			_targetArrow.StartTracking(GameManager.Instance.BuildBar.transform.Find("BuildButtons").GetChild(0));
		}
	}

	private void OnNodeBuiltFarmCheck(Node node){
		// we want to wait until the player builds the first farm
		if(node is Farm){
			_worldArea.NodePlaced -= OnNodeBuiltFarmCheck;

			// enable interaction and hide the arrow
			_disallowedMessage = null;

			GameManager.Instance.ForcedPlayerTarget = null;
			_targetArrow.gameObject.SetActive(false);

			// update mate to be attractive for their lifespan
			_town.Mates[0].MateRequirement = LootFactory.Create(StatBonusType.Money, 1000);
			// The mate's lifespan is the player's plus 18; for example, a player lifespan of 60
			// gives the mate 78.
			_town.Mates[0].Life.Lifespan = _player.Life.Lifespan + 18;
			GameManager.Instance.ForcedPlayerTarget = _worldArea.GetNodeAt(_player.WorldAreaCoords + Direction.East + Direction.North);
			// Female mates use the plain message key; any other gender uses the key ending in "
			// Male".
			if(_town.Mates[0].Gender == Gender.Female){
				MessageBox.Show(ScriptLocalization.Get("A MATE APPEARED IN TOWN!"), ScriptLocalization.Get("A MATE APPEARED IN TOWN! Message"), MessageBox.GetIcon(IconType.Heart));
			}else{
				MessageBox.Show(ScriptLocalization.Get("A MATE APPEARED IN TOWN!"), ScriptLocalization.Get("A MATE APPEARED IN TOWN! Message Male"), MessageBox.GetIcon(IconType.Heart));
			}


			// Only this box has a close callback; closing it opens the gold goal panel and starts
			// watching Money.
			MessageBox.Show(ScriptLocalization.Get("GOAL: FIND GOLD"), ScriptLocalization.Get("GOAL: FIND GOLD Message"), OnGoalMessageClosed, NodeFactory.GetIcon(NodeType.GoldMine));

			// calculate the quest discover year
			_questDiscoveryYear = GameManager.Instance.CurrentYear + 2;
			GameManager.Instance.YearChanged += OnQuestDiscoverYearReached;

		}
	}

	private void OnGoalMessageClosed(){
		// show the UI panel until the player gets enough gold
		ShowGoalPanel();

		GameManager.Instance.ForcedPlayerTarget = null;
		_player.PropertyChanged += OnPlayerGotEnoughGold;
		// Keeps the goal panel hidden while any event view is active and re-evaluates it when the
		// view closes.
		GameManager.Instance.EventView.ActiveChanged += OnEventViewActiveChanged;
	}

	private void OnEventViewActiveChanged(bool active){
		if(active){
			HideGoalPanel();
		}else{
			ShowGoalPanel();
		}
	}

	private void ShowGoalPanel(){
		// For example, 999 gold on the map opens the panel; 1000 gold, or an active event view,
		// closes it.
		if(_player.Money < 1000 && !GameManager.Instance.EventView.Active){
			GoalPanel.Open = true;
		}else{
			GoalPanel.Open = false;
		}

	}

	private void HideGoalPanel(){
		GoalPanel.Open = false;
	}

	private void OnPlayerGotEnoughGold(string propertyName, object newValue){
		// The value is cast to int, so a Money change from 990 to 1010 passes and one to 999 keeps
		// waiting.
		if(propertyName == "Money" && (int)newValue >= 1000){
			// hide the goal panel
			HideGoalPanel();

			_player.PropertyChanged -= OnPlayerGotEnoughGold;
			MessageBox.Show(ScriptLocalization.Get("IN LOVE"), ScriptLocalization.Get("IN LOVE Message"), MessageBox.GetIcon(IconType.Heart));
			MessageBox.Show(ScriptLocalization.Get("HERO'S DILEMMA"), ScriptLocalization.Get("HERO'S DILEMMA Message"), LootFactory.GetIcon(StatBonusType.Lifespan));
		}

	}

	private void OnQuestDiscoverYearReached(int currentYear){
		if(currentYear >= _questDiscoveryYear){
			GameManager.Instance.YearChanged -= OnQuestDiscoverYearReached;

			_tutorialQuestDiscovery.ActionComplete += OnQuestDiscoveryComplete;
			// TutorialBusy stays true from here until the player tab is clicked in
			// OnPlayerTabClicked.
			GameManager.Instance.AddAction(_tutorialQuestDiscovery, 0);
			GameManager.Instance.TutorialBusy = true;
		}
	}

	private void OnQuestDiscoveryComplete(IActionable obj){
		GameManager.Instance.ForcedPlayerTarget = _worldArea.GetNodeAt(_player.WorldAreaCoords + Direction.East + Direction.North);

		string messageKey = "Planning Ahead Message PC";
		_disallowedMessage = ScriptLocalization.Get("Planning Ahead Disallow Message PC");
		if(GameControl.IsMobile){
			messageKey = "Planning Ahead Message Mobile";
			_disallowedMessage = ScriptLocalization.Get("Planning Ahead Disallow Message Mobile");
		}

		MessageBox.ShowPassive(ScriptLocalization.Get("PLANNING AHEAD"), ScriptLocalization.Get(messageKey), NodeFactory.GetIcon(NodeType.School));
		StartCoroutine(WaitForCameraMoved());
	}

	/// <summary>
	/// Waits 2 seconds, then polls each frame until the main camera has moved at least 3 units from
	/// where it was after the wait. The threshold is 9 in squared distance, so an offset of (2, 2,
	/// 1) gives 4 + 4 + 1 = 9 and ends the loop.
	/// </summary>
	IEnumerator WaitForCameraMoved(){
		yield return new WaitForSeconds(2);

		// wait for the camera to move
		Vector3 startPos = Camera.main.transform.position;
		var delta = 0f;
		while(delta < 9){
			delta = (Camera.main.transform.position - startPos).sqrMagnitude;
			yield return null;
		}

		OnCameraMoved();
	}

	private void OnCameraMoved(){
		// point player to player tab
		GameManager.Instance.ForcedPlayerTarget = _worldArea.GetNodeAt(_player.WorldAreaCoords + Direction.East + Direction.North);
		_targetArrow.gameObject.SetActive(true);
		_targetArrow.transform.localScale = new Vector3(1, -1, 1); // flip arrow
		_playerTab.onClick.AddListener(OnPlayerTabClicked);
		_targetArrow.StartTracking(_playerTab.transform);

		string messageKey = "Player Focus Message PC";
		_disallowedMessage = ScriptLocalization.Get("Player Focus Message PC");
		if(GameControl.IsMobile){
			messageKey = "Player Focus Message Mobile";
			_disallowedMessage = ScriptLocalization.Get("Player Focus Message Mobile");
		}

		MessageBox.ShowPassive(ScriptLocalization.Get("PLAYER FOCUS"), ScriptLocalization.Get(messageKey));
	}

	private void OnPlayerTabClicked(){
		// Removing the listener first makes only the first click count; the scale reset undoes the
		// flip set in OnCameraMoved.
		_playerTab.onClick.RemoveListener(OnPlayerTabClicked);
		GameManager.Instance.ForcedPlayerTarget = null;
		_targetArrow.gameObject.SetActive(false);
		_targetArrow.transform.localScale = Vector3.one;
		MessageBox.Close();

		GameManager.Instance.TutorialBusy = false;
	}

	private void OnPlayerGotIdol(string propertyName, object newValue){
		// Only an Equipment of type Idol arriving in "Item1" counts; any other item keeps the
		// listener attached.
		if(propertyName == "Item1" && newValue is Equipment && (newValue as Equipment).Type == EquipmentType.Idol){
			_player.PropertyChanged -= OnPlayerGotIdol;
			_targetArrow.gameObject.SetActive(true);
			_targetArrow.StartTracking(_itemSlotTarget);
			_targetArrow.transform.localScale = Vector3.one;
			MessageBox.Show(ScriptLocalization.Get("YOU FOUND AN ITEM!"), ScriptLocalization.Get("YOU FOUND AN ITEM! Message"), OnFoundItemMessageClosed, ItemSlotSprite);
		}
	}

	private void OnFoundItemMessageClosed(){
		_targetArrow.gameObject.SetActive(false);
	}

	private void OnPlayerStrengthAndLifeStageChanged(string propertyName, object newValue){
		// Fires on the first strength change once the player is past the Child stage; strength
		// changes during childhood are ignored.
		if(propertyName == "Strength" && _player.CurrentLifeStage != LifeStage.Child){
			_player.PropertyChanged -= OnPlayerStrengthAndLifeStageChanged;
			MessageBox.Show(ScriptLocalization.Get("MILESTONES"), ScriptLocalization.Get("MILESTONES Message"), LootFactory.GetIcon(StatBonusType.Lifespan));
		}
	}

	private void OnCombatEventStarted(){
		// Stays subscribed until OnDisable, so every combat started during this tutorial is forced
		// to a player win.
		_combatEvent.ForcePlayerWin = true;
	}

	/// <summary>
	/// Only the first new generation arms the end check; the tutorial ends when the town sequence
	/// that follows it completes.
	/// </summary>
	private void OnNewGenerationStarted(){
		_townEvent.NewGenerationStarted -= OnNewGenerationStarted;
		_townEvent.SequenceComplete += OnTownCompleteAfterGeneration;
	}

	private void OnTownCompleteAfterGeneration(){
		_townEvent.SequenceComplete -= OnTownCompleteAfterGeneration;
		EndTutorial();
		enabled = false;
	}

	/// <summary>
	/// Removing a delegate that is not attached does nothing for ordinary C# events, so handlers
	/// are removed whether or not their step was reached.
	/// </summary>
	protected override void OnDisable(){
		base.OnDisable();
		HideGoalPanel();

		_player.MoveComplete -= OnPlayerMovedToBuildLocation;
		_player.PropertyChanged -= OnPlayerGotIdol;
		_player.PropertyChanged -= OnPlayerStrengthAndLifeStageChanged;
		_player.PropertyChanged -= OnPlayerGotEnoughGold;
		GameManager.Instance.EventView.ActiveChanged -= OnEventViewActiveChanged;

		if(_townEvent != null){
			_townEvent.NewGenerationStarted -= OnNewGenerationStarted;
			_townEvent.SequenceComplete -= OnTownCompleteAfterGeneration;
		}

		if(_combatEvent != null){
			_combatEvent.SequenceStarted -= OnCombatEventStarted;
		}

		GameManager.Instance.YearChanged -= OnQuestDiscoverYearReached;
		GameManager.Instance.BuildBar.SlidingPanel.OpenChanged -= OnBuildBarOpened;
		_worldArea.NodePlaced -= OnNodeBuiltFarmCheck;

		// restore doom tower
		if(GameManager.Instance.DoomTower != null){
			GameManager.Instance.DoomTower.GenerationsToDoom = 15;
		}

		// remove quest discovery listener
		if(_tutorialQuestDiscovery != null){
			_tutorialQuestDiscovery.ActionComplete -= OnQuestDiscoveryComplete;
		}

	}






}
