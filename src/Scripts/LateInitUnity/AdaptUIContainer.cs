/*
 * Scales and shifts a UI container's local transform to follow a work camera's orthographic size.
 * Awake records the original scale and subscribes to the "mg_uiCamSizeToUIView" message. Start
 * computes the base size with MgCommonUtils.CalcCamSizeToUIView, can shift the container
 * vertically, then applies the first scale at end of frame and clears _waitInit. After that,
 * LateUpdate rescales whenever the camera size drifts past sensitivityCamSize, and the message
 * recomputes the base size before rescaling.
 */
using UnityEngine;

/// <summary>
/// scale & pos (local) container by work camera state
/// NOTE: применяется в контейнере объектов UI
/// NOTE: применяется также в интро
/// </summary>
public class AdaptUIContainer : MonoBehaviour
{
    /// <summary>
    /// Scale taken in Awake; every adaptation multiplies this value, so repeated rescales do not
    /// compound.
    /// </summary>
    private Vector3 _sclOrig = Vector3.one;
    private Vector3 _posOrig = Vector3.zero;
    private float _sclAdapt = 0f;
    /// <summary>
    /// Camera size at the last adaptation, compared in LateUpdate.
    /// </summary>
    private float camSize_prev = 0f;

    public float baseUICamSize = MgCommonUtils.baseOrtographicSizeToUI;
    public float sensitivityCamSize = 1e-1f;
    [Tooltip("Если true то применяется алгоритм позиционирования контейнера")]
    public bool shiftAtDeltaCamSize = true;

    /// <summary>
    /// True until the deferred first adaptation in Start runs; until then LateUpdate and the
    /// message handler do not rescale.
    /// </summary>
    private bool _waitInit = true;

    [Header("Камера, к которой привязан scale & pos.")]
    public Camera workCamera;
    [Tooltip("в приложении адаптивное изменение камеры для аспектов")]
    public bool adaptiveCamSize = true;
    [Tooltip("в приложении адаптивное изменение позиции камеры для аспектов")]
    public bool adaptiveShiftCamSize = true;


    private void OnAdaptScale()
    {
        camSize_prev = workCamera.orthographicSize;

        // Example: camera size 6 with base 5 gives factor 1.2, so the scale becomes 1.2 times the
        // original.
        _sclAdapt = workCamera.orthographicSize / baseUICamSize;

        transform.localScale = _sclAdapt * _sclOrig;

        // Past aspect 1.79 all axes grow further in proportion; aspect 2.0 multiplies by about
        // 1.117.
        if (workCamera.aspect > 1.79f)
        {
            transform.localScale = (workCamera.aspect / 1.79f) * transform.localScale;
        }
    }

    private void OnCameraSizeToUIView()
    {
        baseUICamSize = MgCommonUtils.CalcCamSizeToUIView(workCamera);
        if (!_waitInit)
        {
            OnAdaptScale();
        }
    }

    private void Awake()
    {
        if (workCamera == null)
        {
            workCamera = Camera.main;
        }

        _sclOrig = transform.localScale;

        Messenger.AddListener("mg_uiCamSizeToUIView", OnCameraSizeToUIView);
    }

    private void Start()
    {
        baseUICamSize = MgCommonUtils.CalcCamSizeToUIView(workCamera);

        if (shiftAtDeltaCamSize)
        {
            Vector3 p_pos = transform.localPosition;

            // Example: fixed base 5 and computed base 5.5 move the container up by 0.5.
            float deltaY = adaptiveCamSize ? (baseUICamSize - MgCommonUtils.baseOrtographicSizeToUI) : (workCamera.orthographicSize - MgCommonUtils.baseOrtographicSizeToUI);
            if (adaptiveShiftCamSize)
            {
                // Adds the difference between the camera's world and local y.
                deltaY += workCamera.transform.position.y - workCamera.transform.localPosition.y;
            }
            transform.localPosition = new Vector3(p_pos.x, p_pos.y + deltaY, p_pos.z);
        }

        StartCoroutine(MgCoroutineHelper.WaitEndOfFrameThenCallback(delegate()
        {
            OnAdaptScale();

            _waitInit = false;
        }
        ));
    }

    private void LateUpdate()
    {
        if (_waitInit)
        {
            return;
        }

        if (Mathf.Abs(camSize_prev - workCamera.orthographicSize) > sensitivityCamSize)
        {
            OnAdaptScale();
        }
    }

    private void OnDestroy()
    {
        // RemoveListener is called only while the event key is still in the table.
        if (Messenger.eventTable.ContainsKey("mg_uiCamSizeToUIView"))
        {
            Messenger.RemoveListener("mg_uiCamSizeToUIView", OnCameraSizeToUIView);
        }
    }
}
