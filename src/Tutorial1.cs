/*
 * Runs the first tutorial as a chain of one-shot handlers. Each step subscribes to the next game
 * signal (a finished move, a player property change, or a combat or town event) and unsubscribes
 * itself when it fires. It then repositions the target arrow, sets the forced player target and
 * the disallowed-action text, and shows the next message. Initialize must run first: it rigs the
 * world so the scripted fight and mate can succeed, blocks exit signs, and opens the welcome box
 * whose close starts the chain. OnDisable removes every handler, so disabling at any step leaves
 * nothing attached.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial1 : TutorialSequence
{

	/// <summary>
	/// Looked up once in Initialize and used by later steps; OnDisable null-checks both events,
	/// which covers being disabled before Initialize assigned them.
	/// </summary>
	private CombatEvent _combatEvent;
	private TownEvent _townEvent;
	private TutorialTown _town;


	/// <summary>
	/// Assigns every field the later steps rely on, so no handler may run before it. The chain
	/// starts only when the welcome box is closed.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		_player.FacingLeft = false;

		// find the forest out east
		Forest forest = _worldArea.FindNodes<Forest>()[0];
		// Uses the first Forest found; indexing [0] throws if the area has none.
		forest.Loot = LootFactory.Create(StatBonusType.Fame, 100);


		// find the enemy ai in town
		Character enemy = null;
		// Takes the first character that is not a Player; if every character is a Player, enemy
		// stays null and setting FacingLeft throws.
		for (int c = 0; c < _worldArea.Characters.Count; c++)
		{
			if (!(_worldArea.Characters[c] is Player))
			{
				enemy = _worldArea.Characters[c];
				break;
			}
		}
		enemy.FacingLeft = true;
		enemy.Strength = 5;
		_player.Strength = 6; // start the game so that you can win 1 combat without getting the troll weapon
		
		// make sure the initial tribute will spawn so that player can step on it
		_town = _worldArea.Towns[0] as TutorialTown;
		_town.TributeProducer.SpawnLoot();

		// make sure the mate is affordable
		_town.Mates[0].MateRequirement = LootFactory.Create(StatBonusType.Money, 300);

		// register for exit sign clicked events
		_combatEvent = GameManager.Instance.EventView.GetEvent(EventType.Combat) as CombatEvent;
		_townEvent = GameManager.Instance.EventView.GetEvent(EventType.Town) as TownEvent;
		// One handler is attached to both views, and both subscriptions are removed together once
		// the player leaves the town.
		_combatEvent.ExitSignClicked += OnExitSignClicked;
		_townEvent.ExitSignClicked += OnExitSignClicked;

		// make sure mating game tribute cannot be given to player
		var matingGame = _townEvent.gameObject.GetComponentInChildren<MatingGame>(true);
		matingGame.BlockMoney = true;

		// add welcome message
		MessageBox.Show(ScriptLocalization.Get("My Child,"), ScriptLocalization.Get("My Child, Message"), OnIntroBoxClosed);
	}

	/// <summary>
	/// Replaces whatever guidance the current step had put in _disallowedMessage, so that text
	/// stays until a later step sets it again.
	/// </summary>
	private void OnExitSignClicked(){
		_disallowedMessage = ScriptLocalization.Get("Can't exit during the tutorial.");
		ShowDisallowedAction();
	}

	/// <summary>
	/// Every "next node" in the tutorial is computed as player coordinates plus Direction.East, so
	/// the route is laid out as a straight line eastward from the start.
	/// </summary>
	private void OnIntroBoxClosed(){
		_targetArrow.gameObject.SetActive(true);

		// show path option
		Node startPathNode = _worldArea.GetNodeAt(_player.WorldAreaCoords + Direction.East);
		_targetArrow.StartTracking(startPathNode.transform);
		GameManager.Instance.ForcedPlayerTarget = startPathNode;

		MessageBox.ShowPassive (ScriptLocalization.Get("MOVEMENT"), ScriptLocalization.Get("MOVEMENT Message"));
		_disallowedMessage = ScriptLocalization.Get("Move to the space on your right.");
		// MoveComplete is raised on every move; each OnMove handler unsubscribes itself first so
		// it runs once and the next step takes over.
		_player.MoveComplete += OnMove1;
	}

	private void OnMove1(Character player){
		_player.MoveComplete -= OnMove1;

		// show life stats callout
		LootCalloutTarget lifeStatsTarget = GameManager.Instance.Sidebar.GetStatBonusTarget(StatBonusType.Lifespan);
		_targetArrow.StartTracking(lifeStatsTarget.transform);
		// The forced target advances one node further east while the arrow points at the sidebar
		// lifespan stat instead of the node.
		GameManager.Instance.ForcedPlayerTarget = _worldArea.GetNodeAt(_player.WorldAreaCoords + Direction.East);
		MessageBox.ShowPassive (ScriptLocalization.Get("LIFE & DEATH"), ScriptLocalization.Get("LIFE & DEATH Message"), LootFactory.GetIcon(StatBonusType.Lifespan));
		_player.MoveComplete += OnMove2;
	}

	private void OnMove2(Character player){
		_player.MoveComplete -= OnMove2;

		// show goal message, wait for close
		LootCalloutTarget fameGoalTarget = GameManager.Instance.FamePanel.CalloutTarget;
		_targetArrow.StartTracking(fameGoalTarget.transform);
		// Flips the arrow to point at the fame panel; OnGoalMessageClosed resets the rotation to
		// identity before the arrow is reused.
		_targetArrow.transform.Rotate(0, 0, 180);
		MessageBox.Show(ScriptLocalization.Get("GAME GOAL"), ScriptLocalization.Get("GAME GOAL Message"), OnGoalMessageClosed, LootFactory.GetIcon(StatBonusType.Fame));
	}

	/// <summary>
	/// Resetting rotation before tracking the node is needed because OnMove2 rotated the arrow 180
	/// degrees.
	/// </summary>
	private void OnGoalMessageClosed(){
		Node startPathNode = _worldArea.GetNodeAt(_player.WorldAreaCoords + Direction.East);
		_targetArrow.transform.rotation = Quaternion.identity;
		_targetArrow.StartTracking(startPathNode.transform);
		GameManager.Instance.ForcedPlayerTarget = startPathNode;
		_player.MoveComplete += OnMove3;
	}

	private void OnMove3(Character player){
		_player.MoveComplete -= OnMove3;

		// hide arrow, wait for fame
		_targetArrow.gameObject.SetActive(false);
		// PropertyChanged is raised for any property; the handler stays attached until a "Fame"
		// change arrives, which the forest loot set in Initialize provides.
		_player.PropertyChanged += OnPlayerGotFame;
	}

	/// <summary>
	/// Ignores every other property name, so moves or stat changes before the fame arrives do not
	/// advance the tutorial.
	/// </summary>
	private void OnPlayerGotFame(string propertyName, object newValue){
		if(propertyName == "Fame"){
			_player.PropertyChanged -= OnPlayerGotFame;
			MessageBox.Show(ScriptLocalization.Get("YOU EARNED FAME!"), ScriptLocalization.Get("YOU EARNED FAME! Message"), OnFameMessageClosed, LootFactory.GetIcon(StatBonusType.Fame));
		}
	}

	private void OnFameMessageClosed(){
		_targetArrow.gameObject.SetActive(true);
		Node startPathNode = _worldArea.GetNodeAt(_player.WorldAreaCoords + Direction.East);
		_targetArrow.StartTracking(startPathNode.transform);
		GameManager.Instance.ForcedPlayerTarget = startPathNode;
		_player.MoveComplete += OnMove4;
	}

	private void OnMove4(Character player){
		_player.MoveComplete -= OnMove4;
		_targetArrow.gameObject.SetActive(false);
		MessageBox.Show(ScriptLocalization.Get("ENEMIES"), ScriptLocalization.Get("ENEMIES Message"), OnEnemyMessageClosed, NodeFactory.GetIcon(NodeType.Lair));
	}

	private void OnEnemyMessageClosed(){
		Node startPathNode = _worldArea.GetNodeAt(_player.WorldAreaCoords + Direction.East);
		_targetArrow.gameObject.SetActive(true);
		_targetArrow.StartTracking(startPathNode.transform);
		// The arrow points at the east node while the forced target is the north-east node, so the
		// east node is singled out for inspection rather than as the move destination.
		GameManager.Instance.ForcedPlayerTarget = _worldArea.GetNodeAt(_player.WorldAreaCoords + Direction.East + Direction.North);

		string messageKey = "Inspection Message PC";
		string titleKey = "Inspection Title PC";
		_disallowedMessage = ScriptLocalization.Get("Inspection Disallow Message PC");
		// PC keys are the defaults and are replaced on mobile, keeping title, body and disallowed
		// text on the same platform.
		if(GameControl.IsMobile){
			messageKey = "Inspection Message Mobile";
			titleKey = "Inspection Title Mobile";
			_disallowedMessage = ScriptLocalization.Get("Inspection Disallow Message Mobile");
		}

		MessageBox.ShowPassive(ScriptLocalization.Get(titleKey), ScriptLocalization.Get(messageKey), MessageBox.GetIcon(IconType.MessageBasic));
		GameManager.Instance.Sidebar.TargetNodeChanged += OnNodeInspected;
	}

	/// <summary>
	/// TargetNodeChanged fires for any inspected node; only the node directly east of the player
	/// advances, and other nodes leave the handler attached.
	/// </summary>
	private void OnNodeInspected(Node targetNode){
		Node combatPathNode = _worldArea.GetNodeAt(_player.WorldAreaCoords + Direction.East);

		// start combat after node inspected
		if(targetNode == combatPathNode){
			GameManager.Instance.Sidebar.TargetNodeChanged -= OnNodeInspected;

			// start combat
			GameManager.Instance.ForcedPlayerTarget = combatPathNode;
			_disallowedMessage = ScriptLocalization.Get("Move onto the troll to attack it and clear the path!");
			MessageBox.ShowPassive(ScriptLocalization.Get("COMBAT"), ScriptLocalization.Get("COMBAT Message"), LootFactory.GetIcon(StatBonusType.Strength));
			_combatEvent.SequenceStarted += OnCombatSequenceStarted;
		}

	}

	/// <summary>
	/// Unsubscribes first so later combats do not replay this step.
	/// </summary>
	private void OnCombatSequenceStarted(){
		_combatEvent.SequenceStarted -= OnCombatSequenceStarted;

		// make fights auto-win until victory
		_combatEvent.PlayerCanFlee = false;
		_combatEvent.ForcePlayerWin = true;

		// show combat rules message
		MessageBox.Show(ScriptLocalization.Get("COMBAT RULES"), ScriptLocalization.Get("COMBAT RULES Message"), LootFactory.GetIcon(StatBonusType.Strength));

		_targetArrow.StartTracking(_combatEvent.AttackButton.transform);
		_disallowedMessage = ScriptLocalization.Get("Press the button at the bottom to attack the troll!");
		_combatEvent.RollStarted += OnAttackRollStarted;
	}

	/// <summary>
	/// Clears the attack prompt once the roll starts, then waits for the attack itself.
	/// </summary>
	private void OnAttackRollStarted(){
		_combatEvent.RollStarted -= OnAttackRollStarted;
		_disallowedMessage = null;
		_targetArrow.gameObject.SetActive(false);

		_combatEvent.AttackStarted += OnAttackStarted;
	}

	private void OnAttackStarted(){
		_combatEvent.AttackStarted -= OnAttackStarted;

		// pause the game while the victory message is up
		Time.timeScale = 0;
		MessageBox.Show(ScriptLocalization.Get("VICTORY!"), ScriptLocalization.Get("VICTORY! Message"), OnVictoryMessageClosed, LootFactory.GetIcon(StatBonusType.Damage));

		// show where to look to see damage stat, gold, and age
		_targetArrow.gameObject.SetActive(true);
		_targetArrow.StartTracking(_combatEvent.PlayerActionCallout.transform);
	}

	private void OnVictoryMessageClosed(){
		// Waiting for SequenceComplete starts only here, after the victory box is closed and time
		// runs again.
		Time.timeScale = 1;
		_combatEvent.SequenceComplete += CombatEventSequenceComplete;
	}

	private void CombatEventSequenceComplete(){
		_combatEvent.SequenceComplete -= CombatEventSequenceComplete;

		// make player move past combat to the next spot
		_disallowedMessage = ScriptLocalization.Get("Move to the space on your right.");
		_targetArrow.gameObject.SetActive(false);
		GameManager.Instance.ForcedPlayerTarget = _worldArea.GetNodeAt(_player.WorldAreaCoords + Direction.East);
		_player.MoveComplete += OnMove6;
	}

	private void OnMove6(Character player){
		_player.MoveComplete -= OnMove6;

		// show path option for mating game
		_targetArrow.gameObject.SetActive(true);
		Node matingPathNode = _worldArea.GetNodeAt(_player.WorldAreaCoords + Direction.East);
		_targetArrow.StartTracking(matingPathNode.transform);
		GameManager.Instance.ForcedPlayerTarget = matingPathNode;
		// Waits for a "Money" change, which the tribute spawned in Initialize supplies when the
		// player steps on it.
		_player.PropertyChanged += OnPlayerGotTribute;
	}

	private void OnPlayerGotTribute(string propertyName, object newValue){
		// wait for tribute collection
		if(propertyName == "Money"){
			_player.PropertyChanged -= OnPlayerGotTribute;

			// Tracks the first Button found under the action bar, named in the prompt as the
			// button at the bottom.
			_targetArrow.StartTracking(GameManager.Instance.ActionBar.GetComponentInChildren<Button>().transform);
			// The forced target becomes the north-east node, the same offset used elsewhere for
			// the town path.
			GameManager.Instance.ForcedPlayerTarget = _worldArea.GetNodeAt(_player.WorldAreaCoords + Direction.East + Direction.North);
			_disallowedMessage = ScriptLocalization.Get("Press the button at the bottom to enter the town.");
			_townEvent.SequenceStarted += OnTownSequenceStarted;
		}
	}

	private void OnTownSequenceStarted(){
		// Flee is disabled before anything else so the town cannot be left while the mate prompt
		// is up.
		_townEvent.PlayerCanFlee = false;
		_townEvent.SequenceStarted -= OnTownSequenceStarted;

		_targetArrow.StartTracking(_town.Mates[0].transform);
		MessageBox.Show(ScriptLocalization.Get("FINDING A MATE"), ScriptLocalization.Get("FINDING A MATE Message"), MessageBox.GetIcon(IconType.Heart), ScriptLocalization.Get("Continue"));

		_disallowedMessage = ScriptLocalization.Get("Select a mate, then confirm your choice.");
		_townEvent.MateChosen += OnMateChosen;
		// Both handlers are attached together; they fire independently as the player chooses a
		// mate and the mating game begins.
		_townEvent.MatingGameStarted += OnMatingGameStarted;
	}

	private void OnMateChosen(){
		_townEvent.MateChosen -= OnMateChosen;

		// close the town
		_town.Enterable = false;
		_disallowedMessage = null;
		_targetArrow.gameObject.SetActive(false);
	}

	private void OnMatingGameStarted(){
		_townEvent.MatingGameStarted -= OnMatingGameStarted;

		_targetArrow.gameObject.SetActive(true);
		// Raised 3 units on y while tracking the mating game, and set back to zero in
		// OnNewGenerationStarted so later tracking has no offset.
		_targetArrow.Offset = new Vector2(0, 3);
		_targetArrow.StartTracking(_townEvent.MatingGameTransform);

		MessageBox.Show(ScriptLocalization.Get("PARENTING BOARD"), ScriptLocalization.Get("PARENTING BOARD Message"), MessageBox.GetIcon(IconType.FlipCard));
		_townEvent.NewGenerationStarted += OnNewGenerationStarted;
	}

	private void OnNewGenerationStarted(){
		_townEvent.NewGenerationStarted -= OnNewGenerationStarted;
		_targetArrow.Offset = Vector2.zero;
		// Called directly rather than as a message box callback; it sets timeScale to 1 and waits
		// for the town sequence to finish.
		OnAdviceClosed();
	}

	private void OnAdviceClosed(){
		Time.timeScale = 1;
		_townEvent.SequenceComplete += OnTownSequenceComplete;
	}

	private void OnTownSequenceComplete(){
		_townEvent.SequenceComplete -= OnTownSequenceComplete;

		// make player move past town to the next spot
		Node townPathNode = _worldArea.GetNodeAt(_player.WorldAreaCoords + Direction.East);
		_targetArrow.StartTracking(townPathNode.transform);
		GameManager.Instance.ForcedPlayerTarget = townPathNode;
		_disallowedMessage = ScriptLocalization.Get("Move to the space on your right.");
		// Uses MoveStarted instead of MoveComplete, so the tutorial finishes as soon as the player
		// begins moving away from the town.
		_player.MoveStarted += OnPlayerMovedToPath;
	}

	private void OnPlayerMovedToPath(Character player){
		_player.MoveStarted -= OnPlayerMovedToPath;
		_targetArrow.gameObject.SetActive(false);

		// allow normal exit signs
		_combatEvent.ExitSignClicked -= OnExitSignClicked;
		_townEvent.ExitSignClicked -= OnExitSignClicked;

		// Disabling the component runs OnDisable, which removes any subscriptions that are still
		// attached.
		enabled = false;
	}

	/// <summary>
	/// Removing a delegate that is not attached does nothing for ordinary C# events, so every
	/// handler is removed whatever step the tutorial had reached.
	/// </summary>
	protected override void OnDisable(){
		base.OnDisable();


		_player.MoveComplete -= OnMove1;
		_player.MoveComplete -= OnMove2;
		_player.MoveComplete -= OnMove3;
		_player.MoveComplete -= OnMove4;
		_player.MoveComplete -= OnMove6;
		_player.PropertyChanged -= OnPlayerGotFame;
		_player.PropertyChanged -= OnPlayerGotTribute;
		_player.MoveStarted -= OnPlayerMovedToPath;
		GameManager.Instance.Sidebar.TargetNodeChanged -= OnNodeInspected;

		if(_combatEvent != null){
			_combatEvent.SequenceStarted -= OnCombatSequenceStarted;
			_combatEvent.ExitSignClicked -= OnExitSignClicked;
			_combatEvent.RollStarted -= OnAttackRollStarted;
			_combatEvent.AttackStarted -= OnAttackStarted;
			_combatEvent.SequenceComplete -= CombatEventSequenceComplete;
		}

		if(_townEvent != null){
			_townEvent.SequenceStarted -= OnTownSequenceStarted;
			_townEvent.ExitSignClicked -= OnExitSignClicked;
			_townEvent.MateChosen -= OnMateChosen;
			_townEvent.MatingGameStarted -= OnMatingGameStarted;
			_townEvent.NewGenerationStarted -= OnNewGenerationStarted;
			_townEvent.SequenceComplete -= OnTownSequenceComplete;
		}

	}



		
}
