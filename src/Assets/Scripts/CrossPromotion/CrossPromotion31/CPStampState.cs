/// <summary>
/// Serializable pair of flags, enabled and show, both false by default.
/// </summary>
[System.Serializable]
public struct CPStampState
{
    public bool enabled;
    public bool show;
}
