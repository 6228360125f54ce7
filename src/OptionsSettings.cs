/// <summary>
/// Holds the audio, language and display options as plain integers and flags. The constructor takes
/// them in the order language, quality, resolution, music, sound, full screen, vsync, which differs
/// from the field order. The equality operators compare all seven fields, so two settings are equal
/// only when every field matches.
/// </summary>
public struct OptionsSettings
{
    public int MusicPercent;
    public int SoundPercent;
    public int LanguageIndex;
    public int QualityIndex;
    public int ResolutionIndex;
    public bool FullScreen;
    public bool VSync;

    public OptionsSettings(int languageIndex, int qualityIndex, int resolutionIndex, int musicPercent, int soundPercent, bool fullScreen, bool vSync)
    {
        LanguageIndex = languageIndex;
        QualityIndex = qualityIndex;
        ResolutionIndex = resolutionIndex;
        MusicPercent = musicPercent;
        SoundPercent = soundPercent;
        FullScreen = fullScreen;
        VSync = vSync;
    }

    public static bool operator ==(OptionsSettings lhs, OptionsSettings rhs)
    {
        return lhs.LanguageIndex == rhs.LanguageIndex && lhs.QualityIndex == rhs.QualityIndex && lhs.ResolutionIndex == rhs.ResolutionIndex && lhs.MusicPercent == rhs.MusicPercent
            && lhs.SoundPercent == rhs.SoundPercent && lhs.FullScreen == rhs.FullScreen && lhs.VSync == rhs.VSync;
    }

    public static bool operator !=(OptionsSettings lhs, OptionsSettings rhs)
    {
        return !(lhs == rhs);
    }
}
