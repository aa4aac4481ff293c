/*
 * Tints a renderer's material while a press is held and, on release, plays a click sound, runs the
 * subclass's DoAction and restores the starting color. Awake runs Init at once or defers it, and
 * Init caches the material and its starting _Color. The MT handlers feed SetSelectedState, which
 * stores the _isLeaveMouse flag that OnMouseUpAsButtonMT checks before acting.
 */
using UnityEngine;

/// <summary>
/// Добавляет визуальную обратную связь к кнопкам
/// Смена цвета и звук при нажатии
/// </summary>
public class BaseSelectedButtonWidget : MonoBehaviour
{
    public Color selectingColor = new Color(0.5f, 0.5f, 0.5f, 1);
    /// <summary>
    /// через сколько кадров инициализация
    /// </summary>
    public int waitFrameBeforeInit = 0;
    public Renderer renderObject;

    private Color _baseColor = Color.white;
    private Material _mat;
    private bool _isLeaveMouse;

    protected void SetSelectedState(bool isLeaveMouse)
    {
        // The flag is stored before the material checks, so press tracking still works when there
        // is no material with a _Color property.
        _isLeaveMouse = isLeaveMouse;
        if (_mat == null)
            return;
        if (!_mat.HasProperty("_Color"))
            return;
        if (isLeaveMouse)
            _mat.SetColor("_Color", selectingColor);
        else
            _mat.SetColor("_Color", _baseColor);
    }

    protected virtual void DoAction()
    {
    }

    private void TouchAction()
    {
        MgAudioHelper.Click();
        DoAction();
        SetSelectedState(false);
    }

    private void Init()
    {
        // Falls back to a Renderer on the same object; if there is none, _mat stays null and only
        // the flag is tracked.
        if (renderObject == null)
            renderObject = GetComponent<Renderer>();
        if (renderObject != null)
            _mat = renderObject.material;
        else
            _mat = null;
        //пытаемся узнать дефолтовый цвет
        if (_mat != null && _mat.HasProperty("_Color"))
            _baseColor = _mat.GetColor("_Color");
    }

    protected virtual void Awake()
    {
        // A value of zero or less initializes inside Awake; otherwise Init waits on the coroutine,
        // and until then _mat is null and tinting is skipped.
        if (waitFrameBeforeInit <= 0)
            Init();
        else
            StartCoroutine(MgCoroutineHelper.WaitThenCallback(waitFrameBeforeInit, () => Init()));
    }

    private void OnDestroy()
    {
        if (_mat != null)
            Destroy(_mat);
    }

    #region MouseTouch

    private void OnMouseDownMT()
    {
        SetSelectedState(true);
    }

    private void OnMouseExitMT()
    {
        SetSelectedState(false);
    }

    private void OnMouseUpAsButtonMT()
    {
        // Exit clears the flag, so releasing after dragging off the button runs no action.
        if (_isLeaveMouse)
        {
            TouchAction();
        }
    }

    #endregion
}
