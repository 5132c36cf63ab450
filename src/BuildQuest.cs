/// <summary>
/// Build a given improvement in an area: BuildCathedral, BuildMonument or BuildWonder.
/// </summary>
public class BuildQuest : Quest
{
}
