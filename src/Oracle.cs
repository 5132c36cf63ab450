/*
 * A node that takes letters from the player: the action is available when any equipment slot holds
 * a letter, and doing it removes each letter, makes this node its host and completes the letter's
 * quest if it has one.
 */
using UnityEngine;
using I2.Loc;

public class Oracle : Node
{
    LootProducer _producer;

    protected override string[] GetDescriptionArgs()
    {
		// The LootProducer is looked up on first use and kept for later calls.
		if(_producer == null)
		{
			_producer = GetComponent<LootProducer>();
		}
        return new string[] {_producer.SpawnDelay.ToString()};
    }

    public override bool HasAction()
    {
        bool hasAction = false;
        for (int i = 0; i < GameManager.Instance.Player.Equipment.Length; i++)
        {
            if (GameManager.Instance.Player.Equipment[i] != null && GameManager.Instance.Player.Equipment[i].Type == EquipmentType.Letter)
            {
                hasAction = true;
                break;
            }
        }
        return hasAction;
    }

    public override void DoAction()
    {
        // Unlike the check in HasAction, this loop does not stop at the first letter, so every
        // slot is checked.
        for (int i = 0; i < GameManager.Instance.Player.Equipment.Length; i++)
        {
            if (GameManager.Instance.Player.Equipment[i] != null && GameManager.Instance.Player.Equipment[i].Type == EquipmentType.Letter)
            {
                Equipment report = GameManager.Instance.Player.RemoveEquipment(i);
                report.HostNode = this;

                if (report.Quest != null)
                {
                    report.Quest.Complete = true;
                }
            }
        }
        ReportActionComplete();
    }

    public override string GetName()
    {
        return GetTypeName();
    }
}
