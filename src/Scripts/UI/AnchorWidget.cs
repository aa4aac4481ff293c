/*
 * Places a renderer-bearing widget against a screen edge or point of the work camera, or beside
 * another widget, then adds a per-aspect offset and optionally a per-aspect scale. Start waits
 * waitFrameToResize frames through MgCoroutineHelper, then calls ResizeWidget, which does its work
 * only once because of __isResize. For relative anchors the other widget's AnchorWidget is resized
 * first, so it has its final position when it is read. Offsets and scales are looked up by the
 * aspect from MgCommonUtils.GetAspectRatio, with AspectOthers as the fallback key that the getters
 * always insert.
 */
using System.Collections.Generic;
using UnityEngine;
using FullInspector;
using System;

/// <summary>
/// якоря для виджета
/// </summary>
public class AnchorWidget : BaseBehavior
{
    /// <summary>
    /// Relative values place this widget edge to edge with relativeWidget; the others pin it to a
    /// screen point; None leaves the world position as it is, though the offset still applies.
    /// </summary>
    [Serializable]
    public enum AnchorType
    {
        None = 0x00,

        TopLeft,
        TopMidle,
        TopRight,

        BottomLeft,
        BottomMidle,
        BottomRight,

        Center,

        LeftMidle,
        RightMidle,

        RelativeLeft,
        RelativeRight,
        RelativeBottom,
        RelativeTop
    };

    [InspectorTooltip("кол-во кадров ожидания перед изменением размера. Hеобходим для синхронизации с корректным значением камеры!")]
    [InspectorOrder(1.0f)]
    public int waitFrameToResize = 1;

    /// <summary>
    /// Its position and renderer bounds feed the Relative anchors; if it has an AnchorWidget, that
    /// one is resized first.
    /// </summary>
    [InspectorOrder(1.1f)]
    public GameObject relativeWidget;

    /// <summary>
    /// Backing store is serialized but hidden; it is edited through the offset property.
    /// </summary>
    [SerializeField, HideInInspector]
    private Dictionary<MageAppAspectRatio, Vector3> _offset;

    [InspectorOrder(2.0f)]
    public AnchorType anchor = AnchorType.TopRight;

    [InspectorOrder(3.0f)]
    [ShowInInspector]
    public Dictionary<MageAppAspectRatio, Vector3> offset
    {
        // Lazily creates the dictionary and adds a zero AspectOthers entry, so the fallback lookup
        // in _ResizeWidget always finds a key.
        get
        {
            if (_offset == null)
            {
                _offset = new Dictionary<MageAppAspectRatio, Vector3>();
            }
            if (!_offset.ContainsKey(MageAppAspectRatio.AspectOthers))
            {
                _offset.Add(MageAppAspectRatio.AspectOthers, Vector3.zero);
            }
            return _offset;
        }
        set
        {
            _offset = value;
        }
    }

    public bool applyScaleCoef = false;

    [SerializeField, HideInInspector]
    private Dictionary<MageAppAspectRatio, Vector3> _scaleCoef;

    [InspectorOrder(3.0f)]
    [InspectorShowIf("applyScaleCoef")]
    [ShowInInspector]
    public Dictionary<MageAppAspectRatio, Vector3> scaleCoef
    {
        get
        {
            if (_scaleCoef == null)
            {
                _scaleCoef = new Dictionary<MageAppAspectRatio, Vector3>();
            }
            // The default scale is Vector3.one, so an aspect with no entry leaves the scale
            // unchanged.
            if (!_scaleCoef.ContainsKey(MageAppAspectRatio.AspectOthers))
            {
                _scaleCoef.Add(MageAppAspectRatio.AspectOthers, Vector3.one);
            }
            return _scaleCoef;
        }
        set
        {
            _scaleCoef = value;
        }
    }

    private Camera _workCamera;

    [InspectorOrder(4.0f)]
    public Camera WorkCamera
    {
        get
        {
            // The Unity null check also covers a destroyed camera, which is then replaced by
            // Camera.main.
            if (_workCamera == null)
            {
                _workCamera = Camera.main;
            }
            return _workCamera;
        }
        private set
        {
            _workCamera = value;
        }
    }

    /// <summary>
    /// Set at the end of _ResizeWidget; after that, ResizeWidget returns at once.
    /// </summary>
    private bool __isResize = false;

    private void _ResizeWidget()
    {
        MageAppAspectRatio _wdh = MgCommonUtils.GetAspectRatio(WorkCamera);
        // An aspect without its own offset entry uses the AspectOthers entry.
        if (!this.offset.ContainsKey(_wdh))
        {
            _wdh = MageAppAspectRatio.AspectOthers;
        }

        Vector3 _deltaOffset = this.offset[_wdh];
        Vector3 _pos = this.transform.position;

        Vector3 _relativePos = Vector3.zero;
        AnchorWidget _sRealtiveAnchor = null;
        Renderer _rRelativRend = null;
        Renderer _rRend = this.GetComponent<Renderer>();

        if (this.relativeWidget)
        {
            _sRealtiveAnchor = this.relativeWidget.GetComponent<AnchorWidget>();
            if (_sRealtiveAnchor)
            {
                // The relative widget is resized before its position is read below, so this widget
                // lines up with where it ends up.
                _sRealtiveAnchor.ResizeWidget();
            }
            _rRelativRend = this.relativeWidget.GetComponent<Renderer>();
            _relativePos = this.relativeWidget.transform.position;
        }

        // Without a Renderer on this object no anchor is applied; _pos stays the current position
        // and only the offset and scale take effect.
        if (_rRend)
        {
            Vector3 _vWorldPoint;
            switch (this.anchor)
            {
                case AnchorType.None:
                    break;

                case AnchorType.BottomLeft:
                    // Screen pixel (0,0) is the bottom-left corner; the centre is placed half the
                    // bounds inside it. Example: corner (-8.9, -5) and bounds 2 by 1 give (-7.9,
                    // -4.5). Only x and y change, so z is kept.
                    _vWorldPoint = WorkCamera.ScreenToWorldPoint(Vector3.zero);
                    _pos.x = _vWorldPoint.x + 0.5f * _rRend.bounds.size.x;
                    _pos.y = _vWorldPoint.y + 0.5f * _rRend.bounds.size.y;
                    break;
                case AnchorType.BottomMidle:
                    _vWorldPoint = WorkCamera.ScreenToWorldPoint(0.5f * Screen.width * Vector3.right);
                    _pos.x = _vWorldPoint.x;
                    _pos.y = _vWorldPoint.y + 0.5f * _rRend.bounds.size.y;
                    break;
                case AnchorType.BottomRight:
                    _vWorldPoint = WorkCamera.ScreenToWorldPoint(Screen.width * Vector3.right);
                    _pos.x = _vWorldPoint.x - 0.5f * _rRend.bounds.size.x;
                    _pos.y = _vWorldPoint.y + 0.5f * _rRend.bounds.size.y;
                    break;

                case AnchorType.TopLeft:
                    // Screen.height times up is the top-left pixel.
                    _vWorldPoint = WorkCamera.ScreenToWorldPoint(Screen.height * Vector3.up);
                    _pos.x = _vWorldPoint.x + 0.5f * _rRend.bounds.size.x;
                    _pos.y = _vWorldPoint.y - 0.5f * _rRend.bounds.size.y;
                    break;
                case AnchorType.TopMidle:
                    _vWorldPoint = WorkCamera.ScreenToWorldPoint(new Vector3(0.5f * Screen.width, Screen.height, 0.0f));
                    _pos.x = _vWorldPoint.x;
                    _pos.y = _vWorldPoint.y - 0.5f * _rRend.bounds.size.y;
                    break;
                case AnchorType.TopRight:
                    _vWorldPoint = WorkCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0.0f));
                    _pos.x = _vWorldPoint.x - 0.5f * _rRend.bounds.size.x;
                    _pos.y = _vWorldPoint.y - 0.5f * _rRend.bounds.size.y;
                    break;

                case AnchorType.Center:
                    _vWorldPoint = WorkCamera.ScreenToWorldPoint(new Vector3(0.5f * Screen.width, 0.5f * Screen.height, 0.0f));
                    _pos.x = _vWorldPoint.x;
                    _pos.y = _vWorldPoint.y;
                    break;

                case AnchorType.LeftMidle:
                    // Half the screen height on the x = 0 edge is the middle of the left side.
                    _vWorldPoint = WorkCamera.ScreenToWorldPoint(0.5f * Screen.height * Vector3.up);
                    _pos.x = _vWorldPoint.x + 0.5f * _rRend.bounds.size.x;
                    _pos.y = _vWorldPoint.y;
                    break;
                case AnchorType.RightMidle:
                    _vWorldPoint = WorkCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0.5f * Screen.height, 0.0f));
                    _pos.x = _vWorldPoint.x - 0.5f * _rRend.bounds.size.x;
                    _pos.y = _vWorldPoint.y;
                    break;

                case AnchorType.RelativeLeft:
                    if (this.relativeWidget && _rRelativRend)
                    {
                        // The centres are half the sum of both widths apart, so the edges touch
                        // and this widget lands on the +x side. Example: relative x 0 and widths 2
                        // and 1 give x = 1.5.
                        _pos.x = _relativePos.x + 0.5f * (_rRelativRend.bounds.size.x + _rRend.bounds.size.x);
                        _pos.y = _relativePos.y;
                    }
                    break;
                case AnchorType.RelativeRight:
                    if (this.relativeWidget && _rRelativRend)
                    {
                        // Mirror of the case above, with this widget on the -x side.
                        _pos.x = _relativePos.x - 0.5f * (_rRelativRend.bounds.size.x + _rRend.bounds.size.x);
                        _pos.y = _relativePos.y;
                    }
                    break;
                case AnchorType.RelativeBottom:
                    if (this.relativeWidget && _rRelativRend)
                    {
                        _pos.x = _relativePos.x;
                        // This widget goes below the relative one, with heights touching.
                        _pos.y = _relativePos.y - 0.5f * (_rRelativRend.bounds.size.y + _rRend.bounds.size.y);
                    }
                    break;
                case AnchorType.RelativeTop:
                    if (this.relativeWidget && _rRelativRend)
                    {
                        _pos.x = _relativePos.x;
                        _pos.y = _relativePos.y + 0.5f * (_rRelativRend.bounds.size.y + _rRend.bounds.size.y);
                    }
                    break;

                default:
                    break;
            }
        }

        // The world position is set first, then the offset is added in local space, so it is
        // measured in the parent's units.
        this.transform.position = _pos;

        this.transform.localPosition = this.transform.localPosition + _deltaOffset;

        if (applyScaleCoef)
        {
            // The aspect is looked up again because the scaleCoef keys can differ from the offset
            // keys; it falls back to AspectOthers the same way.
            _wdh = MgCommonUtils.GetAspectRatio(WorkCamera);
            if (!this.scaleCoef.ContainsKey(_wdh))
            {
                _wdh = MageAppAspectRatio.AspectOthers;
            }
            Vector3 _scl = this.scaleCoef[_wdh];
            // Component-wise product with the current scale; e.g. (1,1,1) with coefficient
            // (1.2,1,1) gives (1.2,1,1).
            this.transform.localScale = Vector3.Scale(this.transform.localScale, _scl);
        }

        __isResize = true;
    }

    public void ResizeWidget()
    {
        if (__isResize)
        {
            return;
        }

        _ResizeWidget();
    }

    void Start()
    {
        // Delays the first resize by waitFrameToResize frames, so the camera values it reads have
        // settled.
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(this.waitFrameToResize, ResizeWidget));
    }
}
