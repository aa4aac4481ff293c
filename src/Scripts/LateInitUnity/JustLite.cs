using UnityEngine;

/// <summary>
/// Только для Full версии уничтожает объект на котором висит
/// </summary>
public class JustLite : MonoBehaviour
{
    public JustLite()
        : base()
    {
    }

    void Awake()
    {
        if (AppSettings.Instance.appInfo.ActiveAppType == MageAppType.Full)
        {
            // Deactivating first stops the object acting for the rest of this frame, since Destroy
            // only takes effect later.
            this.gameObject.SetActive(false);
            Destroy(this.gameObject);
        }
    }
}
