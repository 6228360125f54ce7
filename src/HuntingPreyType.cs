/// <summary>
/// Lists the hunting prey kinds and is marked serializable. None and Count both carry the value 3,
/// so the two names compare equal.
/// </summary>
[System.Serializable]
public enum HuntingPreyType
{
    Bears = 0,
    Boars = 1,
    Wolves = 2,
    None = 3,
    Count = 3
}
