using System;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Anything that can lie on a node, be carried or be paid. Assets are templates: LootFactory hands
/// out copies made with Instantiate.
/// </summary>
public class Loot : ScriptableObject
{
    public string NameKey;
    public string DescriptionKey;
    public int Price;
    public Sprite WorldIcon;
    public Sprite CalloutIcon;

    private Node _hostNode;

    /// <summary>
    /// Raised only when the host really changes, so a handler that puts the loot back on the same
    /// node does not run again.
    /// </summary>
    public event Action<Loot> HostNodeChanged;

    /// <summary>
    /// The node the loot lies on; null while a character carries it.
    /// </summary>
    public Node HostNode
    {
        get { return _hostNode; }
        set
        {
            if (_hostNode != value)
            {
                _hostNode = value;
                if (HostNodeChanged != null)
                {
                    HostNodeChanged(this);
                }
            }
        }
    }

    public virtual string GetName()
    {
        return ScriptLocalization.Get(NameKey);
    }

    public virtual string GetDescription()
    {
        return ScriptLocalization.Get(DescriptionKey);
    }
}
