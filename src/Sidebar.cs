using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The side panel: the player page holds the spots that loot callouts fly to, the node page the
/// name and description of the inspected node. The tabs under "Tabs Panel" switch pages.
/// </summary>
public class Sidebar : MonoBehaviour
{
	private Node _targetNode;
	private GameObject _playerPage;
	private GameObject _nodePage;
	private Text _nodeNameText;
	private Text _nodeDescriptionText;
	private LootCalloutTarget[] _lootTargets;

	public event Action<Node> TargetNodeChanged;

	/// <summary>
	/// Setting a node shows its page; the event fires for every inspection, even of the same node.
	/// </summary>
	public Node TargetNode
	{
		set
		{
			_targetNode = value;
			ShowNodePage();
			if (TargetNodeChanged != null)
			{
				TargetNodeChanged(_targetNode);
			}
		}
	}

	void Awake()
	{
		_playerPage = transform.Find("PlayerPage").gameObject;
		_nodePage = transform.Find("NodePage").gameObject;
		_nodeNameText = _nodePage.transform.Find("NameText").GetComponent<Text>();
		_nodeDescriptionText = _nodePage.transform.Find("DescriptionText").GetComponent<Text>();
		_lootTargets = GetComponentsInChildren<LootCalloutTarget>(true);
	}

	public void ShowPlayerPage()
	{
		_nodePage.SetActive(false);
		_playerPage.SetActive(true);
	}

	/// <summary>
	/// Shows the target node's name and description; without a node the texts are emptied.
	/// </summary>
	public void ShowNodePage()
	{
		if (_targetNode != null)
		{
			_nodeNameText.text = _targetNode.GetName();
			_nodeDescriptionText.text = _targetNode.GetDescription();
		}
		else
		{
			_nodeNameText.text = string.Empty;
			_nodeDescriptionText.text = string.Empty;
		}
		_playerPage.SetActive(false);
		_nodePage.SetActive(true);
	}

	/// <summary>
	/// The spot of the stat's own target type. Fame falls back to the fame panel's spot when the
	/// sidebar has none; a stat without a target type (Armor) has no spot.
	/// </summary>
	public LootCalloutTarget GetStatBonusTarget(StatBonusType type)
	{
		TargetType targetType;
		if (!Enum.TryParse(type.ToString(), out targetType) || targetType == TargetType.None)
		{
			return null;
		}
		LootCalloutTarget target = FindTarget(targetType);
		if (target == null && type == StatBonusType.Fame && GameManager.Instance.FamePanel != null)
		{
			target = GameManager.Instance.FamePanel.CalloutTarget;
		}
		return target;
	}

	/// <summary>
	/// Stat bonuses go to their stat, traits to a trait slot and any other equipment to an item
	/// slot.
	/// </summary>
	public LootCalloutTarget GetLootTarget(Loot loot)
	{
		StatBonus bonus = loot as StatBonus;
		if (bonus != null)
		{
			return GetStatBonusTarget(bonus.Type);
		}
		Equipment equipment = loot as Equipment;
		if (equipment != null && equipment.IsTrait)
		{
			return FindTarget(TargetType.Trait);
		}
		return FindTarget(TargetType.Item);
	}

	private LootCalloutTarget FindTarget(TargetType type)
	{
		for (int i = 0; i < _lootTargets.Length; i++)
		{
			if (_lootTargets[i].type == type)
			{
				return _lootTargets[i];
			}
		}
		return null;
	}
}
