using System;

/// <summary>
/// Build a given improvement in an area: BuildCathedral, BuildMonument or BuildWonder.
/// </summary>
public class BuildQuest : Quest
{
    private WorldArea _linkedArea;

    public NodeType TargetNodeType
    {
        get { return (NodeType)Enum.Parse(typeof(NodeType), Type.ToString().Substring("Build".Length)); }
    }

    public override void Link()
    {
        if (_linkedArea != null)
        {
            _linkedArea.NodePlaced -= OnNodePlaced;
        }
        _linkedArea = WorldArea;
        if (_linkedArea != null)
        {
            _linkedArea.NodePlaced += OnNodePlaced;
        }
    }

    void OnNodePlaced(Node node)
    {
        if (node.type == TargetNodeType)
        {
            Complete = true;
        }
    }
}
