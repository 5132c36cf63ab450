/*
 * Ruin variant that asks for a letter to be delivered to an Oracle node and creates a letter
 * delivery quest.
 */
using I2.Loc;
using UnityEngine;

public class Guild : Ruin
{
    protected override void Awake()
    {
        base.Awake();
        _deliveryItemType = EquipmentType.Letter;
        _deliveryTargetNodeType = NodeType.Oracle;
    }

    public override void CreateQuest()
    {
        this.Quest = QuestFactory.CreateDeliverLetter();
    }
}
