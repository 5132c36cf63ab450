/*
 * Gold mine node whose description shows its StatBonusProducer's spawn delay. The producer is
 * stored through the LootProducer type.
 */
using I2.Loc;
using UnityEngine;

public class GoldMine : Node
{
    private LootProducer _producer;
    protected override void Awake()
    {
        base.Awake();
        _producer = GetComponent<StatBonusProducer>();
    }

    protected override string[] GetDescriptionArgs()
    {
        if (_producer == null)
        {
            _producer = GetComponent<StatBonusProducer>();
        }
        return new string[] { _producer.SpawnDelay.ToString() };
    }
}
