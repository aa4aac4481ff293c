/// <summary>
/// Three stamp actions; Enabled, value zero, is the enum's default.
/// </summary>
public enum CPStampAction
{
    Enabled,
    Show,
    RemoteUpdateData
}
