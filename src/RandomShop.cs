/*
 * A shop that, on initialization, picks a loot category and sprite, then stocks three items with a
 * money price each. A rare shop always sells General loot at a higher material level; otherwise
 * the category is a random index into ShopSprites, so sprite order must match the LootCategory
 * order. The category is saved as a byte and restores the sprite on load.
 */
using UnityEngine;
using I2.Loc;

public class RandomShop : Shop
{
    public Sprite[] ShopSprites;
    public bool IsRareShop = false;

    public LootCategory LootCategory { get; private set; }

    public override void Initialize()
    {
        base.Initialize();

        if(IsRareShop)
        {
            LootCategory = LootCategory.General;
            Renderer.sprite = ShopSprites[2];
        }
        else
        {
            var lootIndex = Random.Range(0,ShopSprites.Length);
            LootCategory = (LootCategory) lootIndex;
            Renderer.sprite = ShopSprites[lootIndex];
        }

        RestockInventory();
    }


    public override string GetTypeName()
    {
        if(IsRareShop)
        {
            return ScriptLocalization.Get("Caravan Name");
        }

        // The localization key is the category name followed by " Shop".
        return ScriptLocalization.Get(LootCategory  + " Shop");
    }

    public override string GetName()
    {
        return GetTypeName();
    }

    public void RestockInventory()
    {
        int material = 0;

        if(IsRareShop)
        {
            material = 1;
        }

        Items.Clear();
        Items.Add(LootFactory.RandomItem(LootCategory, material));

        if(IsRareShop)
        {
            // Random.Range with ints excludes the upper bound, so the rare shop's second item uses
            // material 1 or 2.
            Items.Add(LootFactory.RandomItem(LootCategory, Random.Range(material, material+2)));
        }
        else
        {
            Items.Add(LootFactory.RandomItem(LootCategory, material));
        }

        Items.Add(LootFactory.RandomItem(LootCategory, material + 1));

        Prices.Clear();
        for(int k = 0; k < Items.Count; k++)
        {
            Loot price = null;
            if (Items[k] != null)
            {
                price = LootFactory.Create(StatBonusType.Money, Items[k].Price);
            }
            // A price is added even for a null item, so Prices[k] always belongs to Items[k].
            Prices.Add(price);
        }
    }

    public override void SaveObjects(System.IO.BinaryWriter writer)
    {
        base.SaveObjects(writer);
        writer.Write((byte)LootCategory);
    }

    public override void LoadObjects(System.IO.BinaryReader reader)
    {
        base.LoadObjects(reader);
        int lootType = reader.ReadByte();
        LootCategory = (LootCategory) lootType;
        Renderer.sprite = ShopSprites[lootType];
    }
}
