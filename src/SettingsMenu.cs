/// <summary>
/// The player's settings, read by the game and written by the settings view.
/// </summary>
public static class SettingsMenu
{
    private static float _sfxVolume = 1f;
    private static bool _useCameraEffects = true;

    public static float SfxVolume
    {
        get { return _sfxVolume; }
        set { _sfxVolume = value; }
    }

    public static bool UseCameraEffects
    {
        get { return _useCameraEffects; }
        set { _useCameraEffects = value; }
    }
}
