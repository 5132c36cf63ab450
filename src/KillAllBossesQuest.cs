/// <summary>
/// The world checklist of areas whose boss has been killed; each KillQuest checks its area off.
/// </summary>
public class KillAllBossesQuest : ChecklistQuest
{
}
