/*
 * A water node that can be dug once per generation for an item: digging marks it cleared, hands
 * over the loot, completes any attached quest and then reports the action done. A new generation
 * makes it uncleared again and rolls new loot, which is saved after the base node data.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using I2.Loc;

public class Oasis : Water
{
    protected NodeClearedHandler _clearedHandler;
    public Loot Loot { get; protected set; }

    protected override void Awake()
    {
        base.Awake();
        _clearedHandler = GetComponent<NodeClearedHandler>();
    }

    public override void Initialize()
    {
		if(_clearedHandler)
		{
			_clearedHandler.Initialize();
		}
        base.Initialize();
    }

    public override bool HasAction()
    {
        bool hasAction = false;
        
        if(!_clearedHandler.Cleared)
        {
            hasAction = true;
        }

        return hasAction;
    }

    public override void DoAction()
    {
		StartCoroutine(DoDig());
    }

	IEnumerator DoDig()
	{
        GameManager.Instance.Player.PlayVictory();
		yield return new WaitForSeconds(0.3f);

		SoundEffectsController.Play(SoundType.DoorOpen, 1.0f, 1.0f);

        // Cleared is set before the loot is handed over, so HasAction is already false while the
        // callout runs.
        _clearedHandler.Cleared = true;

		var calloutHost = GameManager.Instance.HudCalloutHost;
		yield return calloutHost.GiveToPlayer(Loot);

		if(Quest != null)
		{
			Quest.Complete = true;
		}

        ReportActionComplete();
	}

    public override void OnNewGenerationStarted()
    {
        // Resetting here lets the oasis be dug again in every generation.
        _clearedHandler.Cleared = false;
        Loot = LootFactory.RandomItem(LootCategory.Item,1);
    }

    public override void SaveObjects(BinaryWriter writer)
    {
        base.SaveObjects(writer);
        LootFactory.Save(Loot, writer);
    }

    public override void LoadObjects(BinaryReader reader)
    {
        base.LoadObjects(reader);
        Loot = LootFactory.Load(reader);
    }

    public override string GetName()
    {
        return GetTypeName();
    }
}
