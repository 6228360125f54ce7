/// <summary>
/// The public face of a player: name and serialized crest and portrait (CrestConfig and
/// PortraitConfig text).
/// </summary>
public class PlayerProfile
{
    public string Name;
    public string CrestSettingsSerialized;
    public string PortraitSettingsSerialized;
}
