using UnityEngine;

/// <summary>
/// Кнопка, открывающая ссылку (через родительский контроль, если он включен в настройках виджета)
/// </summary>
public abstract class BaseOpenUrlButton : ButtonWidget
{
    public abstract string GetUri();

    protected override void DoTouch()
    {
        if (widgetSettings.parentalGate)
        {
            // With the gate on, GetUri is called and the URL opened only inside the gate's success
            // callback. The returned bool is not checked.
            AppState.Instance.parentalGateSvc.CreateUIView(p => Application.OpenURL(GetUri()));
        }
        else
        {
            Application.OpenURL(GetUri());
        }
    }
}
