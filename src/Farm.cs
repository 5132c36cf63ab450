/*
 * Farm node whose description shows its StatBonusProducer's stat value and spawn delay, looking
 * the producer up on first use.
 */
using I2.Loc;
using UnityEngine;

public class Farm : Node
{
    protected StatBonusProducer _producer;

    protected override string[] GetDescriptionArgs()
    {
        if (_producer == null)
        {
            _producer = GetComponent<StatBonusProducer>();
        }
        return new string[] { _producer.StatValue.ToString(), _producer.SpawnDelay.ToString() };
    }
}
