using System.Collections.Generic;
using System.IO;

/// <summary>
/// Completes once TotalListItems different areas have been checked off.
/// </summary>
public class ChecklistQuest : Quest
{
    private List<WorldArea> _checkedItems = new List<WorldArea>();

    public int TotalListItems { get; set; }

    /// <summary>
    /// Checking an area twice counts once.
    /// </summary>
    public void OnItemChecked(WorldArea item)
    {
        if (item != null && !_checkedItems.Contains(item))
        {
            _checkedItems.Add(item);
            NewInfo = true;
            if (_checkedItems.Count >= TotalListItems)
            {
                Complete = true;
            }
        }
    }

    /// <summary>
    /// Areas are stored by their index in the world, which stays the same between a save and its
    /// load.
    /// </summary>
    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write((byte)TotalListItems);
        writer.Write((byte)_checkedItems.Count);
        for (int i = 0; i < _checkedItems.Count; i++)
        {
            writer.Write((byte)GameManager.Instance.World.GetWorldAreaIndex(_checkedItems[i]));
        }
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);
        TotalListItems = reader.ReadByte();
        _checkedItems.Clear();
        WorldArea[] worldAreas = GameManager.Instance.World.WorldAreas;
        for (int count = reader.ReadByte(), i = 0; i < count; i++)
        {
            _checkedItems.Add(worldAreas[reader.ReadByte()]);
        }
    }
}
