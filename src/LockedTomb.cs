/*
 * A locked chest variant that opens and pays out exactly like LockedChest, rolling its own
 * General-category loot each generation.
 */
using UnityEngine;
using System.Collections;

public class LockedTomb : LockedChest
{
    protected override IEnumerator DoGiveLoot()
    {
        yield return base.DoGiveLoot();
    }

    public override void OnNewGenerationStarted()
    {
        Loot = LootFactory.RandomItem(LootCategory.General,2);
    }

    public override string GetName()
    {
        return GetTypeName();
    }
}
