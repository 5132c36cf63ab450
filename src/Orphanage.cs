/*
 * A node whose description shows the spawn delay of its LootProducer, found on first use and kept.
 */
using UnityEngine;
using I2.Loc;

public class Orphanage : Node
{
    LootProducer _producer;

    protected override string[] GetDescriptionArgs()
    {
        if(_producer == null)
        {
            _producer = GetComponent<LootProducer>();
        }
        return new string[] {_producer.SpawnDelay.ToString()};
    }
}
