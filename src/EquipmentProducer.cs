/*
 * Producer whose loot is equipment of the configured EquipmentType, created once in Awake after
 * the base setup.
 */
using System.IO;
using I2.Loc;
using UnityEngine;

public class EquipmentProducer : LootProducer
{
    public EquipmentType EquipmentType;
    protected override void Awake()
    {
        base.Awake();
        Loot = LootFactory.Create(EquipmentType);
    }
}
