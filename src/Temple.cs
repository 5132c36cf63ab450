/// <summary>
/// A node whose only addition is one description argument, its loot producer's spawn delay. The
/// producer is fetched on first use and then cached.
/// </summary>
public class Temple : Node
{
    #region Fields
    LootProducer _producer;
    #endregion

    #region Methods

    protected override string[] GetDescriptionArgs()
    {
        if (_producer == null) _producer = GetComponent<LootProducer>();
        return new string[] { _producer.SpawnDelay.ToString() };
    }
    #endregion
}
