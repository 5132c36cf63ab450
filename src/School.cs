/*
 * A school whose loot producer always offers a one-item book pack holding a random trait. The
 * trait is rerolled at Initialize and each time the producer produces loot. On save, the trait's
 * equipment type is written as one byte before the base objects, and it is read back in the same
 * order on load.
 */
using System.IO;
using UnityEngine;

public class School : Node
{
    #region Fields
    LootProducer _producer;
    #endregion

    #region Methods

    protected override void Awake()
    {
        base.Awake();
        _producer = GetComponent<LootProducer>();
        _producer.LootProduced += RandomizeBook;
    }

    public override void Initialize()
    {
        // The producer gets its loot before base.Initialize runs.
        RandomizeBook();
        base.Initialize();
    }

    protected override string[] GetDescriptionArgs()
    {
        // The producer is looked up here if Awake has not cached it yet.
        if (_producer == null) _producer = GetComponent<LootProducer>();
        return new string[] { _producer.SpawnDelay.ToString() };
    }
    void RandomizeBook(LootHost lootHost = null)
    {
        SetBookTrait(LootFactory.RandomTrait());
    }
    void SetBookTrait(Equipment trait)
    {
        var lootPack = LootFactory.Create(LootPackType.Book2);
        // The pack's default contents are discarded, so it holds only the chosen trait.
        lootPack.Loot.Clear();
        lootPack.Loot.Add(trait);

        _producer.Loot = lootPack;
    }

    public override void SaveObjects(BinaryWriter writer)
    {
        // Reads entry 0, relying on SetBookTrait having made it the only entry.
        writer.Write((byte)(((_producer.Loot as LootPack).Loot[0] as Equipment).Type));
        base.SaveObjects(writer);
    }

    public override void LoadObjects(BinaryReader reader)
    {
        SetBookTrait(LootFactory.Create((EquipmentType)reader.ReadByte()));
        base.LoadObjects(reader);
    }

    #endregion
}
