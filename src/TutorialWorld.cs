using UnityEngine;

/// <summary>
/// TutorialWorld.cs
/// 
/// The world of the tutorial: one fixed area whose nodes and characters are laid out under it in
/// the prefab, and the button that skips the tutorial
/// </summary>

public class TutorialWorld : World
{
	#region Variables

	[SerializeField]
	GameObject _skipTutorialButton;

	[SerializeField]
	int _playerStartX = 1;							// Cell of the area where the player starts
	[SerializeField]
	int _playerStartY = 4;

	[SerializeField]
	TutorialSequence _firstSequence;

	#endregion

	#region Properties

	public GameObject SkipTutorialButton
	{
		get { return _skipTutorialButton; }
	}

	#endregion

	#region Generation Functions

	/// <summary>
	/// Places the laid out nodes and characters on their cells, closes the area with its border,
	/// puts the player on the start cell and starts the first tutorial stage
	/// </summary>
	public override void Generate()
	{
		WorldArea worldArea = WorldAreas[0];
		worldArea.transform.position = CoordsToPosition(new Coords(0, 0));

		// Each node or character under the area takes the cell under its position; the nodes are
		// named after their NodeType, as NodeFactory names the nodes it makes
		Transform areaTransform = worldArea.transform;
		Node[] nodes = new Node[areaTransform.childCount];
		Character[] characters = new Character[areaTransform.childCount];
		for(int i = 0; i < areaTransform.childCount; i++)
		{
			nodes[i] = areaTransform.GetChild(i).GetComponent<Node>();
			characters[i] = areaTransform.GetChild(i).GetComponent<Character>();
		}

		for(int i = 0; i < nodes.Length; i++)
		{
			if(nodes[i] != null)
			{
				nodes[i].type = (NodeType)System.Enum.Parse(typeof(NodeType), nodes[i].name);
				worldArea.PlaceNode(nodes[i], worldArea.PositionToCoords(nodes[i].transform.position));
				if(nodes[i] is Town)
					worldArea.Towns.Add(nodes[i] as Town);
			}
		}

		worldArea.Border.Generate();

		for(int y = 1; y < worldArea.WorldHeight - 1; y++)
		{
			for(int x = 1; x < worldArea.WorldWidth - 1; x++)
			{
				if(worldArea.GetNodeAt(x, y) == null)
					worldArea.PlaceNode(NodeType.Empty, x, y);
			}
		}

		// The laid out characters hold their cells, so each lesson finds them where it points
		for(int i = 0; i < characters.Length; i++)
		{
			if(characters[i] != null)
			{
				worldArea.AddCharacter(characters[i]);

				CharacterControllerAI ai = characters[i].Controller as CharacterControllerAI;
				if(ai != null)
				{
					ai.UseDestination = true;
					ai.Destination = characters[i].WorldAreaCoords;
				}
			}
		}

		Player player = GameManager.Instance.Player;
		worldArea.AddCharacter(player, _playerStartX, _playerStartY);
		player.HomeTown = worldArea.Towns[0];
		worldArea.Towns[0].Owner = player;

		worldArea.CloseAll();
		worldArea.OpenNeighbors(player.WorldAreaCoords);

		_firstSequence.Initialize();
	}

	#endregion

	/// <summary>
	/// The tutorial root stands where the tutorial scene would: it is taken down and the game root
	/// put up in its place. Also called by the skip button.
	/// </summary>
	public void EndTutorial()
	{
		Time.timeScale = 1;

		GameObject tutorialRoot = GameControl.Instance.gameObject;
		tutorialRoot.SetActive(false);
		Destroy(tutorialRoot);

		Instantiate(Resources.Load<GameObject>("Game"));
	}
}
