/// <summary>
/// Carry an item to its target: an idol to a town (AncientTreasure) or a letter to an oracle
/// (DeliverLetter). The item carries the quest and the target completes it.
/// </summary>
public class DeliveryQuest : Quest
{
}
