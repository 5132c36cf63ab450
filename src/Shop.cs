/*
 * A shop node that keeps lists of items and prices. When the player enters, it opens the shop
 * event view and listens to the view's active state only until the view closes. Both lists are
 * saved as a byte count followed by each entry through LootFactory, items first and then prices,
 * and they are loaded in that same order.
 */
using System.Collections.Generic;
using System.IO;

public class Shop : Node
{
    #region Fields
    protected Player _player;
    private EventView _eventView;
    #endregion

    #region Properties

    public List<Loot> Items { get; set; }

    public List<Loot> Prices { get; set; }

    #endregion

    #region Methods

    protected override void Awake()
    {
        base.Awake();

        // Created empty here because LoadObjects appends to them without clearing.
        Items = new List<Loot>();
        Prices = new List<Loot>();

        GameManager game = GameManager.Instance;
        _player = game.Player;
        _eventView = game.EventView;
    }

    public override void PlayerEnters()
    {
        // The handler is attached before the event starts so the close is seen. It detaches itself
        // on close, so repeated visits do not stack handlers.
        _eventView.ActiveChanged += OnEventActiveChanged;
        _eventView.StartEvent(EventType.Shop, this);
    }

    public void OnEventActiveChanged(bool active)
    {
        if (!active)
        {
            _eventView.ActiveChanged -= OnEventActiveChanged;
        }
    }

    public override void SaveObjects(BinaryWriter writer)
    {
        base.SaveObjects(writer);

        // The count is stored as one byte, so a list longer than 255 entries wraps.
        writer.Write((byte)Items.Count);
        for (int i = 0; i < Items.Count; i++)
        {
            LootFactory.Save(Items[i], writer);
        }

        writer.Write((byte)Prices.Count);
        for (int i = 0; i < Prices.Count; i++)
        {
            LootFactory.Save(Prices[i], writer);
        }
    }

    public override void LoadObjects(BinaryReader reader)
    {
        base.LoadObjects(reader);

        // Reads the count once when the loop starts, then loads that many entries.
        for (int count = reader.ReadByte(), i = 0; i < count; i++)
        {
            var item = LootFactory.Load(reader);
            Items.Add(item);
        }

        for (int count = reader.ReadByte(), i = 0; i < count; i++)
        {
            var price = LootFactory.Load(reader);
            Prices.Add(price);
        }
    }

    #endregion
}
