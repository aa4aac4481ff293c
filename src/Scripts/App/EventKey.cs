/// <summary>
/// Another name for the adChangeStateAppLink event key, holding the same string.
/// </summary>
public static class EventKey
{
    public const string mg_adChangeStateAppLink = AppState.EventTypes.adChangeStateAppLink;
}
