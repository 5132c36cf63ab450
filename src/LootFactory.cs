using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Makes loot from the templates in Resources/Loot (Stats/, Equipment/ and Packs/, one asset a
/// type, named after it), rolls random loot, and saves and loads any loot.
/// </summary>
public static class LootFactory
{
    private enum SavedKind : byte
    {
        None,
        StatBonus,
        Equipment,
        LootPack
    }

    private static Dictionary<StatBonusType, StatBonus> _statBonuses;
    private static Dictionary<EquipmentType, Equipment> _equipment;
    private static Dictionary<LootPackType, LootPack> _lootPacks;
    private static GameObject _lootHostPrefab;

    static LootFactory()
    {
        _statBonuses = new Dictionary<StatBonusType, StatBonus>();
        foreach (StatBonusType type in Enum.GetValues(typeof(StatBonusType)))
        {
            StatBonus template = Resources.Load<StatBonus>("Loot/Stats/" + type);
            if (template != null)
            {
                _statBonuses.Add(type, template);
            }
        }

        _equipment = new Dictionary<EquipmentType, Equipment>();
        foreach (EquipmentType type in Enum.GetValues(typeof(EquipmentType)))
        {
            Equipment template = Resources.Load<Equipment>("Loot/Equipment/" + type);
            if (template != null)
            {
                _equipment.Add(type, template);
            }
        }

        _lootPacks = new Dictionary<LootPackType, LootPack>();
        foreach (LootPackType type in Enum.GetValues(typeof(LootPackType)))
        {
            LootPack template = Resources.Load<LootPack>("Loot/Packs/" + type);
            if (template != null)
            {
                _lootPacks.Add(type, template);
            }
        }

        _lootHostPrefab = Resources.Load<GameObject>("LootHost");
    }

    public static StatBonus Create(StatBonusType type, int value)
    {
        StatBonus bonus = Object.Instantiate(_statBonuses[type]);
        bonus.Value = value;
        return bonus;
    }

    /// <summary>
    /// Rounds to the nearest whole value.
    /// </summary>
    public static StatBonus Create(StatBonusType type, float value)
    {
        return Create(type, Mathf.RoundToInt(value));
    }

    /// <summary>
    /// Null for None or a type without an asset.
    /// </summary>
    public static Equipment Create(EquipmentType type)
    {
        Equipment template;
        if (!_equipment.TryGetValue(type, out template))
        {
            return null;
        }
        return Object.Instantiate(template);
    }

    /// <summary>
    /// The pack and each of its contents are fresh copies, so emptying or filling the pack never
    /// touches the template.
    /// </summary>
    public static LootPack Create(LootPackType type)
    {
        LootPack template;
        if (!_lootPacks.TryGetValue(type, out template))
        {
            return null;
        }
        LootPack pack = Object.Instantiate(template);
        pack.Loot = new List<Loot>(template.Loot.Count);
        for (int i = 0; i < template.Loot.Count; i++)
        {
            pack.Loot.Add(Object.Instantiate(template.Loot[i]));
        }
        return pack;
    }

    /// <summary>
    /// A random item of the category (General takes any category) and material tier.
    /// </summary>
    public static Equipment RandomItem(LootCategory category, int material)
    {
        return RandomEquipment(false, category, material, material);
    }

    /// <summary>
    /// A random trait of any category at the tier.
    /// </summary>
    public static Equipment RandomTrait(int forceTier = 0)
    {
        return RandomEquipment(true, LootCategory.General, forceTier, forceTier);
    }

    public static Equipment RandomTrait(LootCategory category, int minMaterial, int maxMaterial)
    {
        return RandomEquipment(true, category, minMaterial, maxMaterial);
    }

    /// <summary>
    /// When no rollable equipment lies in the range, the lower bound drops a tier at a time, so a
    /// request above the highest tier still gets the best there is. Null only when the category
    /// has nothing at all.
    /// </summary>
    private static Equipment RandomEquipment(bool trait, LootCategory category, int minMaterial, int maxMaterial)
    {
        List<Equipment> candidates = new List<Equipment>();
        for (int low = minMaterial; low >= 0 && candidates.Count == 0; low--)
        {
            foreach (Equipment template in _equipment.Values)
            {
                if (template.Rollable && template.IsTrait == trait
                    && (category == LootCategory.General || template.Category == category)
                    && template.Material >= low && template.Material <= maxMaterial)
                {
                    candidates.Add(template);
                }
            }
        }

        if (candidates.Count == 0)
        {
            return null;
        }
        return Object.Instantiate(candidates[UnityEngine.Random.Range(0, candidates.Count)]);
    }

    /// <summary>
    /// Loot found on the map: a stat bonus that grows with the level (1 for forests, 2 for sand and
    /// graves), or at level 1 sometimes nothing (a None bonus). includeItems and includeTraits let
    /// one roll in five give an item or trait of tier level - 1 instead.
    /// </summary>
    public static Loot RandomLoot(int level, bool includeItems = false, bool includeTraits = false)
    {
        if (includeItems && UnityEngine.Random.Range(0, 5) == 0)
        {
            return RandomItem(LootCategory.General, level - 1);
        }
        if (includeTraits && UnityEngine.Random.Range(0, 5) == 0)
        {
            return RandomTrait(level - 1);
        }

        switch (UnityEngine.Random.Range(0, 10))
        {
            case 0:
                if (level <= 1)
                {
                    return Create(StatBonusType.None, 0);
                }
                return Create(StatBonusType.Money, UnityEngine.Random.Range(5, 16) * 10 * level);
            case 1:
            case 2:
            case 3:
                return Create(StatBonusType.Fame, UnityEngine.Random.Range(5, 16) * 10 * level);
            case 4:
            case 5:
            case 6:
                return Create(StatBonusType.Money, UnityEngine.Random.Range(5, 16) * 10 * level);
            case 7:
            case 8:
                return Create(StatBonusType.Strength, UnityEngine.Random.Range(1, 3) * level);
            default:
                return Create(StatBonusType.Lifespan, UnityEngine.Random.Range(1, 3) * level);
        }
    }

    /// <summary>
    /// Puts the loot itself (not a copy) on a new host. A None bonus gets no host, since it stands
    /// for no loot.
    /// </summary>
    public static LootHost CreateHost(Loot loot)
    {
        StatBonus bonus = loot as StatBonus;
        if (loot == null || (bonus != null && bonus.Type == StatBonusType.None))
        {
            return null;
        }

        LootHost host = Object.Instantiate(_lootHostPrefab).GetComponent<LootHost>();
        host.Loot = loot;
        return host;
    }

    public static Sprite GetIcon(StatBonusType type)
    {
        StatBonus template;
        return _statBonuses.TryGetValue(type, out template) ? template.CalloutIcon : null;
    }

    public static Sprite GetIcon(EquipmentType type)
    {
        Equipment template;
        return _equipment.TryGetValue(type, out template) ? template.CalloutIcon : null;
    }

    /// <summary>
    /// Writes a kind byte, then the type byte, and for a stat bonus its value, for a pack each of
    /// its contents. Quest and Source links are not saved: their owners restore them.
    /// </summary>
    public static void Save(Loot loot, BinaryWriter writer)
    {
        StatBonus bonus = loot as StatBonus;
        Equipment equipment = loot as Equipment;
        LootPack pack = loot as LootPack;

        if (bonus != null)
        {
            writer.Write((byte)SavedKind.StatBonus);
            writer.Write((byte)bonus.Type);
            writer.Write(bonus.Value);
        }
        else if (equipment != null)
        {
            writer.Write((byte)SavedKind.Equipment);
            writer.Write((byte)equipment.Type);
        }
        else if (pack != null)
        {
            writer.Write((byte)SavedKind.LootPack);
            writer.Write((byte)pack.Type);
            writer.Write((byte)pack.Loot.Count);
            for (int i = 0; i < pack.Loot.Count; i++)
            {
                Save(pack.Loot[i], writer);
            }
        }
        else
        {
            writer.Write((byte)SavedKind.None);
        }
    }

    public static Loot Load(BinaryReader reader)
    {
        switch ((SavedKind)reader.ReadByte())
        {
            case SavedKind.StatBonus:
                StatBonusType statType = (StatBonusType)reader.ReadByte();
                return Create(statType, reader.ReadInt32());
            case SavedKind.Equipment:
                return Create((EquipmentType)reader.ReadByte());
            case SavedKind.LootPack:
                LootPack pack = Create((LootPackType)reader.ReadByte());
                pack.Loot.Clear();
                for (int count = reader.ReadByte(), i = 0; i < count; i++)
                {
                    pack.Loot.Add(Load(reader));
                }
                return pack;
            default:
                return null;
        }
    }
}
