using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

/// <summary>
/// The improvements that can be built: those a build location becomes (its BuildsInto) and,
/// in turn, what each of them builds into. Each is unlocked by its RequiredGeneration.
/// </summary>
public class TechTreeWindow : MonoBehaviour
{
	/// <summary>
	/// Toasts every improvement that the generation just started unlocks.
	/// </summary>
	public void ReportNewTechnologies()
	{
		int generation = GameManager.Instance.CurrentGeneration + 1;
		List<NodeType> technologies = new List<NodeType>();
		Queue<NodeType> toVisit = new Queue<NodeType>();
		toVisit.Enqueue(NodeType.BuildLocation);
		while (toVisit.Count > 0)
		{
			NodeType type = toVisit.Dequeue();
			GameObject prefab = Resources.Load<GameObject>("Nodes/" + type);
			TownImprovement improvement = prefab != null ? prefab.GetComponent<TownImprovement>() : null;
			if (improvement == null)
			{
				continue;
			}
			if (type != NodeType.BuildLocation && improvement.RequiredGeneration == generation)
			{
				string name = ScriptLocalization.Get(prefab.GetComponent<Node>().NameKey);
				GameManager.Instance.Toaster.Show(ScriptLocalization.Get("New Technology"), name, NodeFactory.GetIcon(type), string.Empty, false);
			}
			if (improvement.BuildsInto != null)
			{
				for (int i = 0; i < improvement.BuildsInto.Length; i++)
				{
					// Two improvements may build into the same one; each is visited once.
					if (!technologies.Contains(improvement.BuildsInto[i]))
					{
						technologies.Add(improvement.BuildsInto[i]);
						toVisit.Enqueue(improvement.BuildsInto[i]);
					}
				}
			}
		}
	}
}
