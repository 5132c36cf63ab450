/// <summary>
/// The player's settings, read by the game: full sound effects volume and camera effects on.
/// </summary>
public static class SettingsMenu
{
    public static float SfxVolume
    {
        get { return 1f; }
    }

    public static bool UseCameraEffects
    {
        get { return true; }
    }
}
