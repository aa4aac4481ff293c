/*
 * Holds an AppSettings asset set in the inspector, and fills it from AppSettings.Instance on Awake
 * when nothing was assigned.
 */
using UnityEngine;
using FullInspector;

public class AppSetingsHolder : BaseBehavior<FullSerializerSerializer> {

    [InspectorTooltip("Ассет для настройки параметров приложения")]
    public AppSettings appSettings;

    protected override void Awake() {
        base.Awake();
        if(appSettings == null) {
            appSettings = AppSettings.Instance;
        }
    }
}
