/*
 * Dock node whose description shows its LootProducer's spawn delay and whose name is its type
 * name.
 */
using I2.Loc;
using UnityEngine;

public class Dock : Node
{
    private LootProducer _producer;

    protected override string[] GetDescriptionArgs()
    {
        if (_producer == null)
        {
            _producer = GetComponent<LootProducer>();
        }
        return new string[] { _producer.SpawnDelay.ToString() };
    }

    public override string GetName()
    {
        return GetTypeName();
    }
}
