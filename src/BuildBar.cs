using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// Opens while the player stands on a node that can be built on (a TownImprovement with
/// BuildsInto, as a build location) and no event or message box is up. It shows a button per
/// improvement of BuildsInto that the current generation may build; pressing one pays its Price
/// and places the improvement on the node.
/// </summary>
public class BuildBar : MonoBehaviour
{
	public GameObject BuildButtonTemplate;
	public float ButtonSpacing = 1.3f;

	private Transform _buildButtons;
	private Node _buildNode;

	public SlidingPanel SlidingPanel { get; private set; }

	void Awake()
	{
		_buildButtons = transform.Find("BuildButtons");
		SlidingPanel = _buildButtons.GetComponent<SlidingPanel>();
	}

	void Update()
	{
		GameManager gameManager = GameManager.Instance;
		Node buildNode = null;
		if (gameManager.Player != null && !gameManager.EventView.Active && !MessageBox.IsShowing)
		{
			buildNode = gameManager.Player.HostNode;
			if (buildNode != null)
			{
				TownImprovement improvement = buildNode.GetComponent<TownImprovement>();
				if (improvement == null || improvement.BuildsInto == null || improvement.BuildsInto.Length == 0)
				{
					buildNode = null;
				}
			}
		}
		if (buildNode != _buildNode)
		{
			_buildNode = buildNode;
			RefreshButtons();
		}
		SlidingPanel.Open = _buildNode != null && _buildButtons.childCount > 0;
	}

	/// <summary>
	/// The old buttons are taken out of the bar at once, since Destroy only happens at the end of
	/// the frame and the first child must be the first new button.
	/// </summary>
	private void RefreshButtons()
	{
		while (_buildButtons.childCount > 0)
		{
			Transform child = _buildButtons.GetChild(0);
			child.SetParent(transform, false);
			child.gameObject.SetActive(false);
			Destroy(child.gameObject);
		}
		if (_buildNode == null)
		{
			return;
		}

		NodeType[] buildsInto = _buildNode.GetComponent<TownImprovement>().BuildsInto;
		int generation = GameManager.Instance.CurrentGeneration + 1;
		for (int i = 0; i < buildsInto.Length; i++)
		{
			GameObject prefab = Resources.Load<GameObject>("Nodes/" + buildsInto[i]);
			TownImprovement improvement = prefab != null ? prefab.GetComponent<TownImprovement>() : null;
			if (improvement != null && improvement.RequiredGeneration <= generation)
			{
				AddButton(buildsInto[i], improvement.Price, prefab.GetComponent<Node>());
			}
		}
	}

	private void AddButton(NodeType type, int price, Node node)
	{
		GameObject button = Instantiate(BuildButtonTemplate);
		button.name = type.ToString();
		button.transform.SetParent(_buildButtons, false);
		button.transform.localPosition = new Vector3((_buildButtons.childCount - 1) * ButtonSpacing, 0f, 0f);
		button.SetActive(true);
		button.transform.Find("NameText").GetComponent<Text>().text = ScriptLocalization.Get(node.NameKey);
		button.transform.Find("PriceText").GetComponent<Text>().text = price.ToString();
		button.transform.Find("Icon").GetComponent<Image>().sprite = NodeFactory.GetIcon(type);
		button.GetComponent<Button>().onClick.AddListener(() => Build(type, price));
	}

	private void Build(NodeType type, int price)
	{
		if (_buildNode == null)
		{
			return;
		}
		Player player = GameManager.Instance.Player;
		StatBonus cost = LootFactory.Create(StatBonusType.Money, price);
		if (player.HasLoot(cost))
		{
			player.RemoveLoot(cost);
			SoundEffectsController.Play(SoundType.Build);
			_buildNode.HostWorldArea.PlaceNode(type, _buildNode.WorldAreaCoords, true);
		}
		else
		{
			// The same message as a shop: the player's money, the price, the money icon and the
			// price as text.
			GameManager.Instance.Toaster.Show(ScriptLocalization.Get("Not Enough Money"), string.Format(ScriptLocalization.Get("Not Enough Money Message"), player.Money, price, LootFactory.GetIcon(StatBonusType.Money), price.ToString()), null, string.Empty, false);
		}
	}
}
