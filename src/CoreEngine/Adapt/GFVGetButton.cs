/// <summary>
/// Open-URL button whose address is the full version's URI from the app settings.
/// </summary>
public class GFVGetButton : BaseOpenUrlButton {
    public override string GetUri() {
        return AppSettings.Instance.appInfo.GetFullVersionUri();
    }
}
