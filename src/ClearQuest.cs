/*
 * Scales the quest's fame reward by the area's difficulty, then subscribes to the
 * NodeClearedHandler on each lair or forest node of its area. Each cleared event rechecks every
 * tracked handler, and the quest completes once none that still exists is uncleared.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Clear every node of one kind in an area: its lairs (ClearLairs) or its forests (ClearForests).
/// </summary>
public class ClearQuest : Quest
{
    private List<NodeClearedHandler> _handlers = new List<NodeClearedHandler>();

    public NodeType TargetNodeType
    {
        // Any quest type other than ClearLairs targets forests.
        get { return Type == QuestType.ClearLairs ? NodeType.Lair : NodeType.Forest; }
    }

    /// <summary>
    /// A difficulty below 1 counts as 1: a reward of 10 becomes 30 at difficulty 3 and stays 10 at
    /// difficulty 0.
    /// </summary>
    public void Initialize(int difficulty)
    {
        // The reward grows with the area's difficulty.
        _fameReward *= Mathf.Max(difficulty, 1);
        CurrentFameReward = _fameReward;
        Link();
    }

    public override void Link()
    {
        // Unsubscribing first means calling Link again leaves only one subscription per handler.
        for (int i = 0; i < _handlers.Count; i++)
        {
            if (_handlers[i] != null)
            {
                _handlers[i].NodeCleared -= OnNodeCleared;
            }
        }
        _handlers.Clear();

        if (WorldArea != null)
        {
            List<Node> nodes = WorldArea.FindNodes(TargetNodeType);
            for (int i = 0; i < nodes.Count; i++)
            {
                NodeClearedHandler handler = nodes[i].GetComponent<NodeClearedHandler>();
                // Nodes without a handler are not tracked, so they never hold completion back.
                if (handler != null)
                {
                    handler.NodeCleared += OnNodeCleared;
                    _handlers.Add(handler);
                }
            }
        }
    }

    void OnNodeCleared(Node node)
    {
        // Destroyed nodes no longer count.
        for (int i = 0; i < _handlers.Count; i++)
        {
            if (_handlers[i] != null && !_handlers[i].Cleared)
            {
                return;
            }
        }
        Complete = true;
    }
}
