using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bundle whose contents are all given to whoever receives it.
/// </summary>
public class LootPack : Loot
{
    public LootPackType Type;
    public List<Loot> Loot = new List<Loot>();
}
