/*
 * Drives a horizontal strip of items by moving this object's localPosition.x in steps of item
 * width plus spacing. Start finds the camera, collects colliders for ignore zones and for left,
 * center and right tap objects, and works out the step from the aspect-dependent spacing. It then
 * picks an easing function and registers TouchKit pan, swipe, tap and optional long-press
 * recognizers. Drags move the strip directly; on release, swipe speed or drag distance picks how
 * many slots to advance, and a coroutine eases to that slot. Side taps step one slot and long
 * presses scroll continuously. Shared flags stop gestures and coroutines from overlapping, and
 * Messenger broadcasts report navigation and finished moves.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using FullInspector;

[DisallowMultipleComponent]
public class HScrollProxyWidget : MonoBehaviour
{   
    /// <summary>
    /// π/2 as a float; the Sin and Sine easings multiply normalized time by it, so t = 1 maps to a
    /// quarter sine period.
    /// </summary>
    private const float PI05 = 1.5707964f;
    
    /// <summary>
    /// Easing law for animated moves; Start maps each value to a Moving* function and falls back to
    /// PowerInOut for any value without a case. Power, PowerInOut and Sin are 0, 1 and 2, while
    /// CircIn onward runs from 7 to 15; Unity serializes enums by number, so renumbering would
    /// change what saved components select.
    /// </summary>
    [Serializable]
    public enum TypeMoving
    {
        Power,
        PowerInOut,
        Sin,

        CircIn = 7,
        CircOut,
        CircInOut,

        SineIn,
        SineOut,
        SineInOut,

        BackIn,
        BackOut,
        BackInOut
    }

    /// <summary>
    /// Inspector data for animated moves. minTime is the duration of a tap step and of a long-tap
    /// step. After a drag, the duration is minTime + stepTime·|slots| clamped to maxTime, and
    /// stepTime also lengthens the final long-tap glide. power, amplitude and backCoef feed _Pow,
    /// _Sin and _Back; FullInspector shows each one only when a matching type is chosen.
    /// </summary>
    [Serializable]
    public class MovingData:BaseObject
    {
        public TypeMoving type = TypeMoving.CircOut;
        public float minTime = 0.4f;
        public float maxTime = 0.8f;
        public float stepTime = 0.1f;

        [InspectorShowIf("isPower")]
        [InspectorTooltip("Степень для законов движения: 'Power'")]
        public float power=0.5f;

        [InspectorShowIf("isSin")]
        [InspectorTooltip("Амплитуда для законов движения: 'Sin'")]
        public float amplitude=1;

        [InspectorShowIf("isBack")]
        [InspectorTooltip("Коэффициент для закона движения 'Back'")]
        public float backCoef=1.5f;

        /// <summary>
        /// Conditions named by the InspectorShowIf attributes above; they affect only what the
        /// inspector shows, not the motion.
        /// </summary>
        bool isPower
        {
            get
            {
                return type == TypeMoving.Power || type == TypeMoving.PowerInOut;
            }
        }

        bool isSin
        {
            get
            {
                return type == TypeMoving.Sin;
            }
        }

        bool isBack
        {
            get
            {
                return type == TypeMoving.BackIn || type == TypeMoving.BackOut || type == TypeMoving.BackInOut;
            }
        }
    }

    /// <summary>
    /// Objects whose colliders act as tap buttons; Start gathers their colliders once, so changing
    /// these arrays later has no effect. A ray hit on a left object steps -1 and a right object
    /// steps +1, while a center hit broadcasts its index instead of moving.
    /// </summary>
    [Serializable]
    public class TapData : BaseObject
    {
        public GameObject[] tapLeft;
        public GameObject[] tapCenter;
        public GameObject[] tapRight;
    }

    /// <summary>
    /// Tuning for gestures and layout. Gesture callbacks read most values when they fire, but Start
    /// reads itemWidth, the spacing, the easing type, durationLongTap and the object lists once.
    /// </summary>
    [Serializable]
    public class HScrollSettings : BaseObject
    {
        /// <summary>
        /// Constant false that the InspectorShowIf on the two ...EventPatern fields refers to, so
        /// those fields stay hidden.
        /// </summary>
        private const bool usingPlayMaker = false;

        //Отпралять сообщение, когда движение завершено
        [InspectorOrder(0.9f)]
        [InspectorTooltip("Отпралять сообщение, когда движение завершено")]
        public bool sendMoveFinishedEvent=false;

        //Тип и параметры анимирования перемещения объектов
        [InspectorOrder(1f)]
        [InspectorMargin(18)]
        [InspectorComment(CommentType.None, "Закон перемещения объектов")]
        [InspectorTooltip("Тип и параметры анимирования перемещения объектов")]
        public MovingData moving;

        //Объекты для тапа:
        [InspectorComment(CommentType.None, "Объекты для тапа")]
        [InspectorMargin(18)]
        [InspectorOrder(2)]
        [InspectorTooltip("Объекты для тапа")]
        public TapData tapObjects;

        /// <summary>
        /// If this is left null, empty, or holding a single null entry, Start replaces it with all
        /// objects tagged TKIgnoreBound. Pan updates whose touch point lies over one of these
        /// colliders are ignored.
        /// </summary>
        [InspectorOrder(3)]
        [InspectorMargin(18)]
        [InspectorComment(CommentType.Info,"Список объектов, коллайдеры которых создают зоны игнорируемые TouchKit")]
        [InspectorTooltip("Список объектов, коллайдеры которых создают зоны игнорируемые TouchKit")]
        public GameObject[] tkIgnoreBounds;

        //Макс. время для swipe который будет обрабатыватся
        [InspectorOrder(4.2f)]
        [InspectorComment(CommentType.None, "Макс. время для swipe который будет обрабатыватся")]
        public float timeSwipeReaction = 0.25f;

        /// <summary>
        /// Расстояние между элементами в ленте
        /// </summary>
        [InspectorOrder(6.1f)]
        [ShowInInspector]
        [InspectorComment(CommentType.Info, "Расстояние между элементами в ленте")]
        [InspectorTooltip("Расстояние между элементами в ленте")]
        [InspectorMargin(18)]
        public Dictionary<MageAppAspectRatio, float> ItemDistanceByAspect
        {
            // Creates the dictionary on first use and guarantees an AspectOthers entry seeded from
            // _itemDistance, so the fallback lookup in Start always finds a key. Because the check
            // runs on every get, a dictionary assigned through the setter without that key gets it
            // back on the next read.
            get
            { 
                if (_itemDistanceByAspect == null)
                    _itemDistanceByAspect=new Dictionary<MageAppAspectRatio, float>();

                if(!_itemDistanceByAspect.ContainsKey(MageAppAspectRatio.AspectOthers))
                    _itemDistanceByAspect.Add(MageAppAspectRatio.AspectOthers, _itemDistance);

                return _itemDistanceByAspect;
            }
            set
            {
                _itemDistanceByAspect = value;
            }
        }

        /// <summary>
        /// Serialized store behind ItemDistanceByAspect, hidden so the inspector edits it only
        /// through the property.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        Dictionary<MageAppAspectRatio, float> _itemDistanceByAspect;

        /// <summary>
        /// Расстояние между элементами в ленте
        /// </summary>
        private float _itemDistance;

        //Чувствительность PanTouchKit к короткому толканию для перемещения одного элемента
        [InspectorOrder(4)]
        [InspectorMargin(8)]
        [InspectorComment(CommentType.Info, "Чувствительность PanTouchKit к короткому толканию для перемещения одного элемента")]
        public float thresholdShortPush = 12f;

        //Коэф-нт замедления скорости swipe
        [InspectorOrder(4.1f)]
        [InspectorComment(CommentType.Info,"Коэф-нт замедления скорости swipe TouchKit")]
        [InspectorMargin(12)]
        public float scaleSwipeVelocity = 0.5f;

        //Время через которое срабатывает LongTap (пролистывание при зажатом контроле)
        [InspectorOrder(4.3f)]
        [InspectorComment(CommentType.Info,"Время через которое срабатывает LongTap (пролистывание при зажатом контроле)")]
        [InspectorMargin(12)]
        public float durationLongTap = 0.5f;

        //Коэф-нт скорости движения при LongTap для TouchKit
        [InspectorOrder(4.4f)]
        [InspectorComment(CommentType.None,"Коэф-нт скорости движения при LongTap для TouchKit")]
        public float scaleLongTapVelocity = 2.0f;

        //Обрабатывать состояние флага appState.lockWidgets
        [InspectorOrder(5)]
        [InspectorMargin(10)]
        [InspectorComment(CommentType.Info,"Обрабатывать состояние флага appState.lockWidgets")]
        public bool detectLockWidgets = true;

        // playMakerTapEventPatern
        [InspectorOrder(0.2f)]
        [InspectorShowIf("usingPlayMaker")]
        [InspectorName("PMTapEventPatern")]
        [InspectorTooltip("playMakerTapEventPatern")]
        public string playMakerTapEventPatern = "UI_SP_TAP_ACTIVE_OBJECT_";

        // playMakerMoveItemsEventPatern
        [InspectorOrder(0.3f)]
        [InspectorShowIf("usingPlayMaker")]
        [InspectorName("PMMoveItemsEventPatern")]
        [InspectorTooltip("playMakerMoveItemsEventPatern")]
        public string playMakerMoveItemsEventPatern = "UI_SP_MoveItems_";

        // playMakerMoveFinishedEvent
        [InspectorOrder(0.4f)]
        [InspectorShowIf("sendMoveFinishedEventPM")]
        [InspectorName("PMMoveFinishedEvent")]
        [InspectorTooltip("playMakerMoveFinishedEvent")]
        public string playMakerMoveFinishedEvent = "UI_SP_MoveFinished";

        //Ширина элемента в ленте scroll
        [InspectorOrder(6)]
        [InspectorComment(CommentType.Warning, "Ширина элемента в ленте scroll")]
        [InspectorMargin(12)]
        public float itemWidth = 600;

        /// <summary>
        /// Always false, which keeps playMakerMoveFinishedEvent hidden through its InspectorShowIf.
        /// </summary>
        private bool sendMoveFinishedEventPM
        {
            get { return false; }
        }

    }

    #region Public:

    [Header("Параметры HScroll:")]
    public HScrollSettings settings;

    /// <summary>
    /// Used for every screen-to-world ray; Start falls back to Camera.main when this is unset and
    /// extends _colliderDistance by its far clip plane.
    /// </summary>
    [Tooltip("Камера для расчетов позиций")]
    public Camera workCamera;
    #endregion

    #region Private:

    //Запрет TAP
    private bool _tapLock;

    /// <summary>
    /// Global app state read by lockScroll; it is assigned in Start, before the recognizers that
    /// call lockScroll are registered.
    /// </summary>
    private AppState _appState;
    /// <summary>
    /// Easing chosen in Start from settings.moving.type; _AsyncMove uses it when no other function
    /// is passed. Each easing takes a start position, a total displacement and a normalized time
    /// from 0 to 1, and returns a position.
    /// </summary>
    private Func<Vector3, Vector3, float, Vector3> _Fmoving;
    /// <summary>
    /// Spacing for the current aspect, found in Start.
    /// </summary>
    private float _itemDistance;

    /// <summary>
    /// Distance between neighbouring slots (itemWidth + spacing); slot n sits at x = n·_itemWFull,
    /// so 600 + 50 puts slots at 0, ±650, ±1300.
    /// </summary>
    private float _itemWFull;


    /// <summary>
    /// Recognizers registered with TouchKit in PrepareUIWidgets; they are kept here so
    /// RemoveRecognizers can unregister them.
    /// </summary>
    private TKTapRecognizer _tapRecognizer;
    private TKSwipeRecognizer _swipeRecognizer;

    private TKPanRecognizer _panRecognizer;
    private TKLongPressRecognizer _longPressRecognizer;

    //Флаг прокрутки UI
    private bool _moveItems;

    //Флаг прокрутки перемещения 1-го элемента UI
    private bool _itemMoving;

    //Флаг сглаженного перемещения перемещения UI
    private bool _smoothMoving;

    //Флаг прокрутки перемещения UI при зажатом тапе
    private bool _longTapMoving;

    /// <summary>
    /// Scratch position reused by the pan callbacks.
    /// </summary>
    private Vector3 _v_cached;
    /// <summary>
    /// Position Start resets the strip to, which is slot 0.
    /// </summary>
    private Vector3 _zeroPosition = Vector3.zero;

    /// <summary>
    /// Ray length for collider hit tests; Start adds the camera's far clip plane to this base of
    /// 1000.
    /// </summary>
    private float _colliderDistance = 1000f;

    /// <summary>
    /// Filled in Start; objects without a Collider are left out, so an index in these lists can
    /// differ from the index in the source array.
    /// </summary>
    private List<Collider> _tkIgnoreBoundsCollider = new List<Collider>();
    private List<Collider> _tapLeftCollider = new List<Collider>();
    private List<Collider> _tapCenterCollider = new List<Collider>();
    private List<Collider> _tapRightCollider = new List<Collider>();

    #endregion

    #region Public functions:

    /// <summary>
    /// Maps x to the nearest slot index by rounding the magnitude and restoring the sign: x = -1000
    /// with a pitch of 650 gives round(1.54) = 2, so -2. Mathf.Sign returns 1 for 0, so x = 0 gives
    /// slot 0. It relies on _itemWFull, which Start sets.
    /// </summary>
    public int CurrentItemByPos(float x)
    {
        return (int)Mathf.Round(Mathf.Abs(x) / _itemWFull) * (int)Mathf.Sign(x);
    }

    /// <summary>
    /// True when gesture scrolling must be refused. That covers a move coroutine holding _tapLock,
    /// a UI or dummy view showing, widgets locked globally (checked only if detectLockWidgets is
    /// set), a button touch in progress, or this object being inactive.
    /// </summary>
    bool lockScroll
    {
        get
        {
            return _tapLock || _appState.IsShowUIView || _appState.IsShowDummyView ||
                    (settings.detectLockWidgets && _appState.lockWidgets ) ||
                    (ButtonWidget.countTouchInProcess > 0 || ButtonWidgetStd.countTouchInProcess > 0) ||
                    !gameObject.activeSelf;
        }
    }

    /// <summary>
    /// Casts the screen point through workCamera and returns -1 on a left tap-object hit, +1 on a
    /// right one, and 0 otherwise. Left colliders are tested first, so a point over both counts as
    /// left.
    /// </summary>
    int DetectDirMove(Vector3 mousePos)
    {
        for (int j = 0; j < _tapLeftCollider.Count; j++)
        {
            RaycastHit hit;
            if (_tapLeftCollider[j].Raycast(workCamera.ScreenPointToRay(mousePos), out hit, _colliderDistance))
                return -1;
        }
        for (int j = 0; j < _tapRightCollider.Count; j++)
        {
            RaycastHit hit;
            if (_tapRightCollider[j].Raycast(workCamera.ScreenPointToRay(mousePos), out hit, _colliderDistance))
                return 1;
        }
        return 0;
    }

    /// <summary>
    /// Starts an animated move by countItem slots. With moveType 0 it first snaps to the nearest
    /// slot: from x = -700 with a pitch of 650, a +1 step lands on 0. Any other moveType adds
    /// countItem·pitch to the raw position, giving -50. It is refused while any move runs, for zero
    /// slots, or when the object is inactive.
    /// </summary>
    public void MoveItems(int countItem, float timeInSecond=0.5f, int moveType=0)
    {        
        //Если крутится колесо борды, запрещаем кручение остальных элементов
        if (_smoothMoving || _moveItems || countItem == 0 || !gameObject.activeSelf)
            return;
      
        // Through _tapLock, lockScroll turns true, so pan, swipe, tap and long-press callbacks
        // ignore input until AsyncMoveItem clears it.
        _tapLock = true;
        _itemMoving = true;

        var v = transform.localPosition;

        if(moveType==0)
            v.x = _itemWFull * (CurrentItemByPos(v.x) + countItem);
        else
            v.x += _itemWFull * countItem;

        // AsyncMoveItem returns without moving unless _smoothMoving is already true, so both flags
        // are set before it starts.
        _moveItems = true;
        _smoothMoving = true;     

        // Reports the slot before the move and the requested step; it broadcasts only when the
        // event name is present in Messenger.eventTable.
        if(Messenger.eventTable.ContainsKey("mg_uiSPTapNavItem"))
            Messenger.Broadcast<int, int>("mg_uiSPTapNavItem", CurrentItemByPos(transform.localPosition.x), countItem);

        // AsyncMoveItem runs _AsyncMove with checkSmooth false, so a drag cannot cancel this move.
        StartCoroutine(AsyncMoveItem(transform.localPosition, v, timeInSecond));
    }

    #endregion

    #region Private functions:

    #region Methods for TouchKit callback

    /// <summary>
    /// Long-press handler: on a left or right tap object it starts continuous scrolling in that
    /// direction, which lasts while _longTapMoving stays true.
    /// </summary>
    void OnLongTap(Vector3 mousePos)
    {
        if (_itemMoving || _smoothMoving || !gameObject.activeSelf)
            return;
        
        if (lockScroll)
            return;

        var dirMove = DetectDirMove(mousePos);
        if (dirMove != 0)
            StartCoroutine(AsyncMoveLongTapItems(dirMove, settings.moving.minTime));
    }

    /// <summary>
    /// A center hit reports the current slot and that collider's index in _tapCenterCollider,
    /// without moving. Otherwise a side hit steps one slot over minTime. The null check returns
    /// early only when all three arrays are null.
    /// </summary>
    void OnTap(Vector3 mousePos)
    {        
        if (_itemMoving || _smoothMoving || lockScroll || !gameObject.activeSelf)
            return;

        if (settings.tapObjects.tapCenter == null && settings.tapObjects.tapLeft == null && settings.tapObjects.tapRight == null)
            return;

        for (int i = 0; i < _tapCenterCollider.Count; i++)
        {
            RaycastHit hit;
            if (_tapCenterCollider[i].Raycast(workCamera.ScreenPointToRay(mousePos), out hit, _colliderDistance))
            {
                if (Messenger.eventTable.ContainsKey("mg_uiSPTapActiveItem"))
                    Messenger.Broadcast<int, int>("mg_uiSPTapActiveItem", CurrentItemByPos(transform.localPosition.x), i);

                return;
            }
        }

        var dirMove = DetectDirMove(mousePos);
        if (dirMove != 0)
            MoveItems(dirMove, settings.moving.minTime);
    }

    #endregion

    #region Функции закона движения

    //Закон движения

    float _Pow(float t)
    {
        // t raised to power on 0..1; power 0.5 is a square root, so the move starts fast and
        // slows, and t = 0.25 gives 0.5.
        return Mathf.Pow(t, settings.moving.power);
    }

    /// <summary>
    /// Each Moving* function returns start + move·f(t), so f(0) = 0 gives start and f(1) = 1 gives
    /// start + move; _AsyncMove snaps to the exact end afterwards in any case.
    /// </summary>
    Vector3 MovingPow(Vector3 start, Vector3 move, float time)
    {
        return move * _Pow(time) + start;
    }

    Vector3 MovingPowInOut(Vector3 start, Vector3 move, float time)
    {
        // Runs the power curve over each half, mirrored about t = 0.5 where the halves meet; with
        // power 0.5, t = 0.25 gives 0.5·sqrt(0.5) ≈ 0.354.
        var t = time < 0.5f ?  0.5f * _Pow(2*time) : 1.0f - 0.5f * _Pow(2*(1.0f-time));
        return move * t + start;
    }

    float _Sin(float t)
    {
        // amplitude·sin(t·π/2) reaches amplitude at t = 1. With an amplitude above 1 the curve
        // passes the target, and _AsyncMove treats that as an overshoot.
        return settings.moving.amplitude * Mathf.Sin(t * PI05);
    }

    Vector3 MovingSin(Vector3 start, Vector3 move, float time)
    {
        return move * _Sin(time) + start;
    }

    float _Back(float t)
    {
        var bc = settings.moving.backCoef;
        // Back curve t²((c+1)t − c) is 0 at t = 0, 1 at t = 1, and negative for small t. With c =
        // 1.5 and t = 0.5 it gives 0.25·(1.25 − 1.5) = −0.0625, so BackIn first moves away from
        // the target.
        return t * t * ((bc + 1) * t - bc);
    }

    Vector3 MovingBackIn(Vector3 start, Vector3 move, float time)
    {
        return move * _Back(time) + start;
    }

    Vector3 MovingBackOut(Vector3 start, Vector3 move, float time)
    {
        // The mirrored curve rises above 1 before the end (t = 0.5 gives 1.0625 with c = 1.5),
        // which triggers the overshoot branch in _AsyncMove.
        return move * (1.0f - _Back(1.0f -time)) + start;
    }
    
    Vector3 MovingBackInOut(Vector3 start, Vector3 move, float time)
    {
        // Dips slightly backward in the first half and rises past 1 in the second; with c = 1.5, t
        // = 0.75 gives 1.03125.
        var t = time < 0.5f ? 0.5f * _Back(2*time) : 1.0f - 0.5f * _Back(2*(1.0f-time));
        return move * t + start;
    }

    float _Circ(float t)
    {
        // 1 − sin(acos t) equals 1 − sqrt(1 − t²) on 0..1, a quarter-circle ease-in; t = 0.6 gives
        // 1 − 0.8 = 0.2.
        return 1 - Mathf.Sin(Mathf.Acos(t));
    }

    Vector3 MovingCircIn(Vector3 start, Vector3 move, float time)
    {
        return move * _Circ(time) + start;
    }

    /// <summary>
    /// Out variants mirror their In curve as 1 − f(1 − t), so the move starts fast and slows into
    /// the target; InOut variants run the In curve over each half.
    /// </summary>
    Vector3 MovingCircOut(Vector3 start, Vector3 move, float time)
    {
        return move * (1.0f - _Circ(1.0f -time)) + start;
    }

    Vector3 MovingCircInOut(Vector3 start, Vector3 move, float time)
    {
        var t = time < 0.5f ?  0.5f * _Circ(2*time) : 1.0f - 0.5f * _Circ(2*(1.0f-time));
        return move * t + start;
    }

    float _Sine(float t)
    {
        // 1 − sin((1 − t)·π/2) equals 1 − cos(t·π/2), which starts slowly: t = 0.5 gives 1 − 0.707
        // ≈ 0.293.
        return 1 - Mathf.Sin((1-t) * PI05);
    }

    Vector3 MovingSineIn(Vector3 start, Vector3 move, float time)
    {
        return move * _Sine(time) + start;
    }

    Vector3 MovingSineOut(Vector3 start, Vector3 move, float time)
    {
        return move * (1.0f - _Sine(1.0f -time)) + start;
    }

    Vector3 MovingSineInOut(Vector3 start, Vector3 move, float time)
    {
        var t = time < 0.5f ?  0.5f * _Sine(2*time) : 1.0f - 0.5f * _Sine(2*(1.0f-time));
        return move * t + start;
    }

    /// <summary>
    /// Linear motion, used by AsyncLongTapMoveItem when lastItem is false.
    /// </summary>
    Vector3 MovingForLongTap(Vector3 start, Vector3 move, float time)
    {
        return move * time + start;
    }

    /// <summary>
    /// Quadratic ease-out 1 − (1 − t)², used for the final glide after a long press; t = 0.5 gives
    /// 0.75.
    /// </summary>
    Vector3 MovingForLongTapEnd(Vector3 start, Vector3 move, float time)
    {
        return move * (1.0f - Mathf.Pow((1.0f - time), 2.0f)) + start; 
    }

    #endregion

    /// <summary>
    /// Position write used by the animation coroutines.
    /// </summary>
    void UpdateScrollBox(Vector3 newPosition)
    {
        transform.localPosition = newPosition;
    }

    /// <summary>
    /// Core animation loop. It jumps to start, then each frame advances t by smoothDeltaTime/time,
    /// capped at 1, and places the strip at Fmoving's value. The first time that value passes end
    /// in the direction of travel, the strip covers the rest in two frames of half the remaining
    /// distance each, then stops. Afterwards it snaps to end. With checkSmooth true, clearing
    /// _smoothMoving aborts at the next check and skips the final snap.
    /// </summary>
    IEnumerator _AsyncMove(Vector3 start, Vector3 end, float time, bool checkSmooth = true, Func<Vector3, Vector3, float, Vector3> Fmoving = null)
    {
        UpdateScrollBox(start);
        if (Fmoving == null)
            Fmoving = _Fmoving;

        var t = 0.0f;
        var move = end - start;
        // A time of 0 makes f infinite, so t becomes 1 on the first frame.
        var f = 1 / time;
        const float bounceRate = 0.5f;

        //Направление движения
        var left = (end.x - start.x) < 0;

        // Direction decides which side counts as overshoot. Equal x takes the right-moving branch,
        // where v.x never exceeds end.x, so the loop just runs until t reaches 1.
        if (left)
        {
            for (; t < 1.0f; )
            {   
                // Checked every frame so that a new drag, which clears _smoothMoving, stops this
                // animation where it is.
                if (checkSmooth && !_smoothMoving)
                    yield break;
                
                t = Mathf.Min(t + Time.smoothDeltaTime * f, 1.0f);

                var v = Fmoving(start, move, t);

                if (v.x < end.x)
                {
                    // dx is computed once from the current position, so the two steps together
                    // cover exactly the remaining distance.
                    var dx = (end - transform.localPosition) * bounceRate;

                    UpdateScrollBox(transform.localPosition + dx);
                    yield return null;
                    
                    if (checkSmooth && !_smoothMoving)
                        yield break;

                    UpdateScrollBox(transform.localPosition + dx);
                    yield return null;

                    if (checkSmooth && !_smoothMoving)
                        yield break;

                    break;
                }
                else
                    UpdateScrollBox(v);

                yield return null;                
            }
        }
        else
        {
            for (; t < 1.0f; )
            {
                if (checkSmooth && !_smoothMoving)
                    yield break;

                t = Mathf.Min(t + Time.smoothDeltaTime * f, 1.0f);

                var v = Fmoving(start, move, t);

                if (v.x > end.x)
                {
                    var dx = (end - transform.localPosition) * bounceRate;

                    UpdateScrollBox(transform.localPosition + dx);
                    yield return null;

                    if (checkSmooth && !_smoothMoving)
                        yield break;

                    UpdateScrollBox(transform.localPosition + dx);
                    yield return null;

                    if (checkSmooth && !_smoothMoving)
                        yield break;

                    break;
                }
                else
                    UpdateScrollBox(v);

                yield return null;
            }
        }
        
        // Reached once t hits 1 or after the two overshoot steps; places the strip exactly at end.
        UpdateScrollBox(end);
    }

    /// <summary>
    /// Cancellable settle after a drag. It passes checkSmooth, so a new drag that clears
    /// _smoothMoving stops it. The second check then skips both clearing the flag and the finished
    /// broadcast.
    /// </summary>
    IEnumerator AsyncMoveBetweenPoints(Vector3 start, Vector3 end, float time)
    {
        if (!_smoothMoving)
            yield break;

        for (var async = _AsyncMove(start, end, time); async.MoveNext(); )
            yield return async.Current;

        if (!_smoothMoving)
            yield break;

        _smoothMoving = false;

        if(settings.sendMoveFinishedEvent && Messenger.eventTable.ContainsKey("mg_uiSPMoveFinished"))
            Messenger.Broadcast("mg_uiSPMoveFinished");
    }

    /// <summary>
    /// Step started by MoveItems that a drag cannot cancel. It holds _tapLock and _itemMoving for
    /// the whole animation and clears all four move flags before the optional finished broadcast.
    /// If _smoothMoving is already false, it only resets _moveItems.
    /// </summary>
    IEnumerator AsyncMoveItem(Vector3 start, Vector3 end, float time)
    {
        if (!_smoothMoving)
        {
            _moveItems = false;
            yield break;
        }
        
        _tapLock = true;
        _itemMoving = true;

        for (var async = _AsyncMove(start, end, time, false); async.MoveNext(); )
            yield return async.Current;
        
        _tapLock = false;
        _itemMoving = false;

        _moveItems = false;
        _smoothMoving = false;

        if(settings.sendMoveFinishedEvent && Messenger.eventTable.ContainsKey("mg_uiSPMoveFinished"))
            Messenger.Broadcast("mg_uiSPMoveFinished");
    }

    /// <summary>
    /// Scrolls at constant speed while a long press is held, then glides to a slot. The speed is
    /// pixelsToUnityUnitsMultiplier.x·scaleLongTapVelocity·countItem·pitch/minTime units per
    /// second; a multiplier of 1, scale 2, pitch 650, minTime 0.4 and countItem +1 give 3250 per
    /// second.
    /// </summary>
    IEnumerator AsyncMoveLongTapItems(int countItem, float timeInSecond)
    {
        if (_smoothMoving || _moveItems || countItem == 0)
            yield break;

        var v = transform.localPosition;

        float time = settings.moving.minTime;
        float velocity=TouchKit.instance.pixelsToUnityUnitsMultiplier.x * settings.scaleLongTapVelocity;

        float speed = velocity * (countItem * _itemWFull / time);

        var f = 1 / time;
        // Starting t above 1 sends the first frame into the else branch, which broadcasts the
        // first navigation step at once and skips movement on that frame. After that, a broadcast
        // follows each time t passes one minTime period.
        float t = 2.0f;

        //Ждем когда зажатый тап отпустят, т.к. от этого будет перемещение
        do
        {
            //Если закончили перемещение 1-го элемента, то начинаем перемещать другой
            if (t < 1.0f)
            {
                // Position builds up in the local v rather than being re-read from the transform,
                // so each frame writes v over whatever the transform held.
                t += Time.smoothDeltaTime * f;
                v.x += speed * Time.smoothDeltaTime;
                UpdateScrollBox(v);
            }
            else
            {
                t = 0.0f;

                if (Messenger.eventTable.ContainsKey("mg_uiSPLongTapNavItem"))
                    Messenger.Broadcast<int, int>("mg_uiSPLongTapNavItem", CurrentItemByPos(transform.localPosition.x), countItem);
            }

            yield return null;
        }
        while (_longTapMoving);

        v = transform.localPosition;
        // After release the target is countItem slots past the nearest slot: x = -1700 with a
        // pitch of 650 is slot -3, so with countItem -1 the target is -2600.
        v.x = _itemWFull * (CurrentItemByPos(v.x) + countItem);

        // Set before the glide because AsyncLongTapMoveItem exits unless _smoothMoving is true.
        _smoothMoving = true;
        _moveItems = true;

        if(Messenger.eventTable.ContainsKey("mg_uiSPLongTapNavItem"))
            Messenger.Broadcast<int, int>("mg_uiSPLongTapNavItem", CurrentItemByPos(transform.localPosition.x), countItem);

        // The glide lasts minTime + stepTime, with lastItem true selecting the ease-out
        // MovingForLongTapEnd.
        StartCoroutine(AsyncLongTapMoveItem(transform.localPosition, v, time + settings.moving.stepTime, true));
    }

    /// <summary>
    /// Like AsyncMoveItem but with its own easing: linear when lastItem is false, quadratic
    /// ease-out when true. Drags cannot cancel it, and it clears all move flags at the end.
    /// </summary>
    IEnumerator AsyncLongTapMoveItem(Vector3 start, Vector3 end, float time, bool lastItem = false)
    {
        if (!_smoothMoving)
        {
            _moveItems = false;
            yield break;
        }

        Func<Vector3, Vector3, float, Vector3> Fmov = MovingForLongTap;
        if (lastItem)
            Fmov = MovingForLongTapEnd;

        _tapLock = true;
        _itemMoving = true;

        for (var async = _AsyncMove(start, end, time, false, Fmov); async.MoveNext(); )
            yield return async.Current;
        
        _tapLock = false;
        _itemMoving = false;

        _moveItems = false;
        _smoothMoving = false;

        if(settings.sendMoveFinishedEvent && Messenger.eventTable.ContainsKey("mg_uiSPMoveFinished"))
            Messenger.Broadcast("mg_uiSPMoveFinished");
    }

    /// <summary>
    /// True when the ray through the screen point hits any collider gathered from tkIgnoreBounds
    /// within _colliderDistance.
    /// </summary>
    bool TouchInLockArea(Vector2 touchLocation)
    {
        Vector3 touchPos = new Vector3(touchLocation.x, touchLocation.y, 0f);
        Ray ray = workCamera.ScreenPointToRay(touchPos);
        for (int i = 0; i < _tkIgnoreBoundsCollider.Count; i++)
        {
            RaycastHit hit;
            if (_tkIgnoreBoundsCollider[i].Raycast(ray, out hit, _colliderDistance))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Builds and registers the TouchKit recognizers, removing any existing ones first so repeated
    /// calls do not register duplicates. The lambdas capture the locals swipeStartTime, velocity
    /// and swipeVelocity and share them. The swipe handler records a signed speed and a time, and
    /// the pan-complete handler reads that speed and resets it.
    /// </summary>
    void PrepareUIWidgets()
    {
        RemoveRecognizers();
        var swipeStartTime=Time.time;
        // Captured once when the recognizers are built; drags keep using this value.
        float velocity = TouchKit.instance.pixelsToUnityUnitsMultiplier.x;
        var swipeVelocity = 0f;

        _tapRecognizer = new TKTapRecognizer(1, 5f);
        _tapRecognizer.gestureRecognizedEvent += r =>
        {
            // A tap discards any pending swipe speed so that a later pan release cannot reuse it.
            swipeVelocity = 0f;

            var touchLocation = r.touchLocation();
            OnTap(new Vector3(touchLocation.x, touchLocation.y, 0));
        };

        _swipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.Horizontal, 7, 6); //(TKSwipeDirection direction, float deltaThreshold, float minVelocity)
        _swipeRecognizer.gestureRecognizedEvent += r =>
        {
            // Reset first so that a refused or unrecognized swipe leaves no speed behind.
            swipeVelocity = 0f;

            if (lockScroll)
                return;

            if (r.state == TKGestureRecognizerState.Recognized )
            {
                swipeVelocity = r.swipeVelocity;
                swipeStartTime = Time.time;

                //Направление (true если влево)
                if (r.completedSwipeDirection == TKSwipeDirection.Left)
                    swipeVelocity = -swipeVelocity;
            }
        };

        _panRecognizer = new TKPanRecognizer(0.5f);
        _panRecognizer.boundaryFrame = new TKRect(0,0, Screen.width, Screen.height);
        _panRecognizer.gestureRecognizedEvent += r =>
        {
            // Drag: the strip follows the finger horizontally, scaled by velocity. Clearing
            // _smoothMoving cancels a running AsyncMoveBetweenPoints. Item moves keep going
            // because they set _tapLock, which makes lockScroll refuse this callback.
            if (lockScroll || TouchInLockArea(r.touchLocation()))
                return;

            _smoothMoving = false;
            _v_cached = transform.localPosition;
            _v_cached.x = _v_cached.x + velocity * r.deltaTranslation.x;
            transform.localPosition = _v_cached;
        };

        _panRecognizer.gestureCompleteEvent += r =>
        {
            // On release while busy or locked, the swipe speed is dropped and nothing snaps.
            if (_itemMoving || _smoothMoving || lockScroll || !gameObject.activeSelf)
            {
                swipeVelocity = 0f;
                return;
            }

            _v_cached = transform.localPosition;

            int dir = 0;
            var dt = Time.time - swipeStartTime;
            // A swipe counts only if it was recognized within timeSwipeReaction seconds before
            // release. dir is a slot count: speed −3000, scale 0.5 and pitch 650 give
            // round(−1500/650) = round(−2.31) = −2.
            if (dt <= settings.timeSwipeReaction)
            {
                dir = Mathf.RoundToInt(settings.scaleSwipeVelocity * swipeVelocity / _itemWFull);
            }

            swipeVelocity = 0f;

            // Without a qualifying swipe, a horizontal deltaTranslation beyond thresholdShortPush
            // still gives one slot in its direction; otherwise dir stays 0 and the strip snaps
            // back to the nearest slot.
            if (dir == 0 && Mathf.Abs(r.deltaTranslation.x) > settings.thresholdShortPush)
            {
                dir = r.deltaTranslation.x >= 0 ? 1 : -1;
            }

            // Duration grows with distance: minTime 0.4, stepTime 0.1 and dir −2 give 0.6, capped
            // at maxTime.
            var time = Mathf.Clamp(settings.moving.minTime + settings.moving.stepTime * Mathf.Abs(dir), settings.moving.minTime, settings.moving.maxTime);

            // The target is measured from the nearest slot, not from where the drag began: x =
            // −700 is slot −1, so dir −2 gives −1950.
            _v_cached.x = (CurrentItemByPos(_v_cached.x) + dir)*_itemWFull;

            // Must be true before AsyncMoveBetweenPoints starts, which otherwise exits at once.
            _smoothMoving = true;

            StartCoroutine(AsyncMoveBetweenPoints(transform.localPosition, _v_cached, time));
        };

        if (settings.durationLongTap > 0.35f)   //из-за погрешности может определяться как Tap
        {
            _longPressRecognizer = new TKLongPressRecognizer(settings.durationLongTap, 2f);

            _longPressRecognizer.gestureRecognizedEvent += r =>
            {
                // Ignores repeat recognitions while a long-tap scroll is active.
                if (_longTapMoving)
                    return;

                // Set before OnLongTap so that the scrolling loop sees the press as held; gesture
                // completion clears it and ends that loop. It stays true until release even if
                // OnLongTap declines to scroll.
                _longTapMoving = true;
                var touchLocation = r.touchLocation();

                OnLongTap(new Vector3(touchLocation.x, touchLocation.y, 0));
            };

            _longPressRecognizer.gestureCompleteEvent += r =>
            {
                _longTapMoving = false;
            };
        }
        else
        {
            _longPressRecognizer = null;
        }

        // Recognizers are added only after all their handlers are attached.
        TouchKit.addGestureRecognizer(_panRecognizer);
        TouchKit.addGestureRecognizer(_swipeRecognizer);
        TouchKit.addGestureRecognizer(_tapRecognizer);
        
        if(_longPressRecognizer != null)
            TouchKit.addGestureRecognizer(_longPressRecognizer);
    }

    /// <summary>
    /// Unregisters each recognizer that exists and nulls its field, so a second call, or a call
    /// before PrepareUIWidgets, does nothing.
    /// </summary>
    void RemoveRecognizers()
    {
        if(_tapRecognizer != null)
        {
            TouchKit.removeGestureRecognizer(_tapRecognizer);
            _tapRecognizer = null;
        }
        
        if(_panRecognizer != null)
        {
            TouchKit.removeGestureRecognizer(_panRecognizer);
            _panRecognizer = null;
        }

        if(_swipeRecognizer != null)
        {
            TouchKit.removeGestureRecognizer(_swipeRecognizer);
            _swipeRecognizer = null;
        }

        if(_longPressRecognizer != null)
        {
            TouchKit.removeGestureRecognizer(_longPressRecognizer);
            _longPressRecognizer = null;
        }
    }

    #endregion

    #region Unity functions:
    
    /// <summary>
    /// Order matters here: app state, camera and colliders come first, then pitch and easing, and
    /// only then the recognizers, whose callbacks rely on all of them.
    /// </summary>
    void Start()
	{
        _appState = GlobalSingletonBehaviourStd<AppState>.Instance;

        if (workCamera == null)
            workCamera = Camera.main;

        // Hit tests reach as far as the far clip plane plus the base of 1000.
        _colliderDistance = _colliderDistance + workCamera.farClipPlane;

        Collider col;

        // A null, empty or single-null-entry list falls back to every object tagged TKIgnoreBound.
        if (settings.tkIgnoreBounds == null)
            settings.tkIgnoreBounds = new GameObject[0];

        if(settings.tkIgnoreBounds.Length<1)
        {
            //поиск объектов с тегом TKIgnoreBound
            settings.tkIgnoreBounds = GameObject.FindGameObjectsWithTag("TKIgnoreBound");
        }
        else if (settings.tkIgnoreBounds.Length == 1 && settings.tkIgnoreBounds[0]==null)
        {
            //поиск объектов с тегом TKIgnoreBound
            settings.tkIgnoreBounds = GameObject.FindGameObjectsWithTag("TKIgnoreBound");
        }

        // Only objects with a Collider contribute; the rest are skipped.
        if (settings.tkIgnoreBounds != null)
        {
            for (int i = 0; i < settings.tkIgnoreBounds.Length; i++)
            {
                col = settings.tkIgnoreBounds[i].GetComponent<Collider>();
                if (col != null)
                {
                    _tkIgnoreBoundsCollider.Add(col);
                }
            }
        }

        //Собираем коллайдеры объектов тапа
        if (settings.tapObjects.tapLeft != null)
        {   
            for (int i = 0; i < settings.tapObjects.tapLeft.Length; i++)            
            {
                col = settings.tapObjects.tapLeft[i].GetComponent<Collider>();
                if (col != null)
                    _tapLeftCollider.Add(col);
            }
        }
        if (settings.tapObjects.tapCenter != null)
        {   
            for (int i = 0; i < settings.tapObjects.tapCenter.Length; i++)            
            {
                col = settings.tapObjects.tapCenter[i].GetComponent<Collider>();
                if (col != null)
                    _tapCenterCollider.Add(col);
            }
        }
        if (settings.tapObjects.tapRight != null)
        {   
            for (int i = 0; i < settings.tapObjects.tapRight.Length; i++)            
            {
                col = settings.tapObjects.tapRight[i].GetComponent<Collider>();
                if (col != null)
                    _tapRightCollider.Add(col);
            }
        }

        MageAppAspectRatio aspect = GlobalSingletonBehaviourStd<AppState>.Instance.Aspect;

        // An aspect without its own spacing uses the AspectOthers entry, which the property getter
        // always supplies.
        if (!settings.ItemDistanceByAspect.ContainsKey(aspect))
            aspect = MageAppAspectRatio.AspectOthers;

        _itemDistance = settings.ItemDistanceByAspect[aspect];

        // Pitch for all slot arithmetic: width 600 plus spacing 50 gives 650.
        _itemWFull = settings.itemWidth + _itemDistance;

        // The strip always starts at slot 0.
        transform.localPosition = _zeroPosition ;
        
        // Chosen once; changing settings.moving.type after Start does not change _Fmoving.
        switch (settings.moving.type)
        {
            case TypeMoving.Power     :   _Fmoving = MovingPow      ;   break;
            case TypeMoving.PowerInOut:   _Fmoving = MovingPowInOut ;   break;
            case TypeMoving.Sin       :   _Fmoving = MovingSin      ;   break;

            case TypeMoving.CircIn    :   _Fmoving = MovingCircIn   ;   break;
            case TypeMoving.CircOut   :   _Fmoving = MovingCircOut  ;   break;
            case TypeMoving.CircInOut :   _Fmoving = MovingCircInOut;   break;

            case TypeMoving.SineIn    :   _Fmoving = MovingSineIn   ;   break;
            case TypeMoving.SineOut   :   _Fmoving = MovingSineOut  ;   break;
            case TypeMoving.SineInOut :   _Fmoving = MovingSineInOut;   break;

            case TypeMoving.BackIn    :   _Fmoving = MovingBackIn   ;   break;
            case TypeMoving.BackOut   :   _Fmoving = MovingBackOut  ;   break;
            case TypeMoving.BackInOut :   _Fmoving = MovingBackInOut;   break;

            // Catches any value without its own case.
            default                   :   _Fmoving = MovingPowInOut ;   break;
        }

        PrepareUIWidgets();
	}
    
    /// <summary>
    /// Unregisters from TouchKit so its callbacks no longer reach this destroyed component.
    /// </summary>
    void OnDestroy()
    {
        RemoveRecognizers();
    }
    
    #endregion
}
