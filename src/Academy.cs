/*
 * Gives the Academy node a description that shows its LootProducer's spawn delay. The producer is
 * looked up lazily on whichever path runs first, the Description getter or GetDescriptionArgs.
 */
using I2.Loc;
using UnityEngine;

public class Academy : Node
{
    private LootProducer _producer;

    protected override string Description
    {
        get
        {
            if (_producer == null)
            {
                _producer = GetComponent<LootProducer>();
            }
            return base.Description;
        }
    }

    protected override string[] GetDescriptionArgs()
    {
        if (_producer == null)
        {
            _producer = GetComponent<LootProducer>();
        }
        // The single format argument is the producer's SpawnDelay.
        return new string[] { _producer.SpawnDelay.ToString() };
    }
}
