/*
 * Runs the bookmark marker that sits on the page-preview bar and moves between pages. Awake
 * subscribes it to Messenger notifications for page changes, screen changes and puzzle mode. The
 * first Reader screen notification builds the preview hit rectangles and registers TouchKit tap
 * and pan recognizers. A tap, or the release of a pan, goes through StopMovementWithTouchKit,
 * which picks a page and calls MoveMarker. MoveMarker plays a HOTween Sequence, broadcasts
 * ChangePage when the user moved the marker, and turns gesture recognition back on only when the
 * sequence completes.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;

/// <summary>
/// Класс управления закладками.
/// </summary>
public class MarkerController : MonoBehaviour
{
	/// <summary>
	/// Compared with CamerasManager.DeviceType in Awake; an instance whose type does not match
	/// deactivates itself, and this value also selects every horizontal (BigDevice) or vertical
	/// (SmallDevice) layout branch below.
	/// </summary>
	public DeviceInterfaceType markerType;
	private AppSettings.ThisAppSettings _wocSettings;
	private Transform _cachedTransform;
	/// <summary>
	/// Set by the LockMessage notification; while true, the gesture handlers ignore input and
	/// Update cancels gestures that have just begun.
	/// </summary>
	private bool _onMouseUpLock;
	
	/// <summary>
	/// Guards the one-time recognizer and rectangle setup in ActivateMarker, so later Reader
	/// notifications do not add more recognizers or handlers.
	/// </summary>
	private bool _wasActivated;
	/// <summary>
	/// Becomes true only in MoveMarker's completion callback after the first appearance, and false
	/// when the Main screen hides the marker; OnChangePage uses it to choose between a fly-in and a
	/// move.
	/// </summary>
	private bool _isActive;
	/// <summary>
	/// True from the moment a pan grabs the marker inside _markerEdges until the pan completes.
	/// </summary>
	private bool _canMove;
	private TKPanRecognizer _panRecognizer;
	private TKTapRecognizer _tapRecognizer;
	
	/// <summary>
	/// Screen-space rectangle around the marker, used to test whether a pan starts on it;
	/// MoveMarker refreshes its position after every move.
	/// </summary>
	private ScreenRect _markerEdges;
	private Vector2 _markerSize;
	
	/// <summary>
	/// Set when a pan is dropped back on the current page; MoveMarker then locks input instead of
	/// broadcasting a page change, and clears the flag on completion.
	/// </summary>
	private bool _returningAction;
	/// <summary>
	/// Set when the user moves the marker, so the ChangePage broadcast that MoveMarker sends comes
	/// back to OnChangePage and only clears this flag instead of moving the marker a second time.
	/// </summary>
	private bool _wasUsed;
	private bool _canTapBeRecognized;
	private bool _canPanBeRecognized;
	
	/// <summary>
	/// Screen-pixel hit rectangles, one per page; element i belongs to page i + 1, because page
	/// indices and MarkerManager.PreviewsInfo start at 1.
	/// </summary>
	private Rect[] _previewsRects;
	/// <summary>
	/// Scale while idle; _touchScale is applied while a pan holds the marker, and the idle scale is
	/// put back when the pan completes.
	/// </summary>
	private Vector3 _trueScale;
	private Vector3 _touchScale;
	/// <summary>
	/// Both indices stay -1 until the first ChangePage notification; _chosenPageIndex is the
	/// destination of the running move and _currentPageIndex is copied from it when a move
	/// completes.
	/// </summary>
	private int _chosenPageIndex = -1;
	private int _currentPageIndex = -1;
	
	/// <summary>
	/// Position saved on entering puzzle mode; the SmallDevice exit path tweens back to it.
	/// </summary>
	private Vector3 _fixedPosition;
	/// <summary>
	/// Handler for the LockMessage notification, registered during the first Reader activation.
	/// </summary>
	private void OnLockMessage(bool isLocking)
	{
		_onMouseUpLock = isLocking;
	}
	
	#region Реакция на пользовательские действия
	/// <summary>
	/// Вызывается, когда необходимо произвести перемещение закладки на новую страницу.
	/// </summary>
	/// <param name="chosenPageIndex">Индекс выбранной страницы</param>
	private void OnChangePage(int chosenPageIndex)
	{
		// BigDevice previews form a horizontal row, so the marker enters and wraps sideways; the
		// SmallDevice branch does the same vertically.
		if (markerType == DeviceInterfaceType.BigDevice)
		{
			//появление закладки
			if (!_isActive)
			{
				// On the first appearance both indices point at the new page, so MoveMarker sees
				// no page change.
				_chosenPageIndex = chosenPageIndex;
				_currentPageIndex = chosenPageIndex;
				// Previews in columns up to topLinePreviewsNumber bring the marker in from the
				// left edge (sign -1), the rest from the right, starting 500 units beyond
				// ScreenRectInUnits.xMax.
				float sign = MarkerManager.PreviewsInfo[chosenPageIndex].column <= MarkerManager.topLinePreviewsNumber ? -1 : 1;
				
				_cachedTransform.position = new Vector3(sign * (CamerasManager.main.ScreenRectInUnits.xMax + 500), MarkerManager.PreviewsInfo[chosenPageIndex].bottomPosition.y, _cachedTransform.position.z);
				
				Vector3 target = MarkerManager.PreviewsInfo[chosenPageIndex].bottomPosition;
				// Because MoveMarker recomputes the overshoot x whenever the marker is more than
				// 20 units away, only y and z of this target take effect here.
				target.x -= sign * 10;
				// The fly-in waits 40% of changingSceneTime and then moves for 60%; with
				// changingSceneTime 1 that gives a 0.4 s wait, 0.42 s overshoot, 0.03 s pause and
				// 0.15 s settle.
				MoveMarker(_wocSettings.changingSceneTime * 0.6f, target, _wocSettings.changingSceneTime * 0.4f);
			}
			//передвижение закладки
			else if (!_wasUsed)
			{
				// The move waits loadingIllustrationFrames frames after the page change before
				// starting.
				StartCoroutine(CoroutineHandler.WaitForANumberOfFrames(_wocSettings.loadingIllustrationFrames, () =>
				{
					_chosenPageIndex = chosenPageIndex;
					// A jump between the last left and last right previews wraps around the screen
					// edge instead of sliding across the whole row.
					if (_chosenPageIndex == MarkerManager.LastRightPreview && _currentPageIndex == MarkerManager.LastLeftPreview ||
						_currentPageIndex == MarkerManager.LastRightPreview && _chosenPageIndex == MarkerManager.LastLeftPreview)
					{
						_canPanBeRecognized = false;
						_canTapBeRecognized = false;
						
						// Leaving from LastLeftPreview exits through the left edge (-1) and
						// re-enters from the right; the opposite jump mirrors this.
						float multiplier = _currentPageIndex == MarkerManager.LastLeftPreview ? -1 : 1;
						
						Vector3 target = MarkerManager.PreviewsInfo[chosenPageIndex].bottomPosition;
						target.x = MarkerManager.PreviewsInfo[_chosenPageIndex].bottomPosition.x + multiplier * 10;
						
						_currentPageIndex = _chosenPageIndex;
						
						// Gestures stay off during both halves; the first half slides the marker
						// just past the edge (half its width beyond xMax) in changingPageTime / 2.
						HOTween.To(
							_cachedTransform,
							0.5f * _wocSettings.changingPageTime,
							new TweenParms()
								.Prop("position", new Vector3(
									multiplier * (CamerasManager.main.ScreenRectInUnits.xMax + _markerSize.x / 2),
									_cachedTransform.position.y,
									_cachedTransform.position.z))
								.OnComplete(() =>
									{
										// Jumps to the mirrored off-screen x, then MoveMarker
										// slides it in over the other half of changingPageTime and
										// turns gestures back on when it finishes.
										_cachedTransform.position = new Vector3(-1f * multiplier * (CamerasManager.main.ScreenRectInUnits.xMax + _markerSize.x / 2),
														   _cachedTransform.position.y,
														   _cachedTransform.position.z);
										MoveMarker(0.5f * _wocSettings.changingPageTime, target);
									}
								));
					}
					else
					{
						// An ordinary move: the 10-unit offset lies on the side the marker travels
						// toward; MoveMarker replaces the x anyway when the distance is over 20
						// units.
						float sign = chosenPageIndex < _currentPageIndex ? -1 : 1;
						
						Vector3 target = MarkerManager.PreviewsInfo[chosenPageIndex].bottomPosition;
						target.x += sign * 10;
						MoveMarker(target);
					}
				}));
			}
			else
			{
				// This is the echo of the marker's own ChangePage broadcast; clearing the flag
				// lets the next external page change move the marker again.
				_wasUsed = false;
			}
		}
		else
		{
			//появление закладки
			if (!_isActive)
			{
				_chosenPageIndex = chosenPageIndex;
				_currentPageIndex = chosenPageIndex;
				float sign = MarkerManager.PreviewsInfo[chosenPageIndex].line < 3 ? -1 : 1;
				
				_cachedTransform.position = new Vector3(
					MarkerManager.PreviewsInfo[chosenPageIndex].bottomPosition.x,
					sign * (CamerasManager.main.CachedOrthoSize + _markerEdges.height / CamerasManager.main.WorldToScreenMultiplier) + CamerasManager.main.VerticalShift,
					_cachedTransform.position.z);
				
				MoveMarker(_wocSettings.changingSceneTime * 0.6f, MarkerManager.PreviewsInfo[chosenPageIndex].bottomPosition, _wocSettings.changingSceneTime * 0.4f);
			}
			//передвижение закладки
			else if (!_wasUsed)
			{
				_chosenPageIndex = chosenPageIndex;
				
				// Wrap-around pairs for a two-column pack; with pagesInPack 10 these are 1↔10,
				// 6↔5, 5↔6 and 10↔1.
				if (_currentPageIndex == 1 && _chosenPageIndex == _wocSettings.pagesInPack ||
					_currentPageIndex == _wocSettings.pagesInPack / 2 + 1 && _chosenPageIndex == _wocSettings.pagesInPack / 2 ||
					_currentPageIndex == _wocSettings.pagesInPack / 2 && _chosenPageIndex == _wocSettings.pagesInPack / 2 + 1 ||
					_currentPageIndex == _wocSettings.pagesInPack && _chosenPageIndex == 1)
				{
					// -1 makes the marker leave through the bottom and re-enter from the top; +1
					// does the reverse.
					float multiplier = 0f;
					
					if (_currentPageIndex == 1 && _chosenPageIndex == _wocSettings.pagesInPack ||
						_currentPageIndex == MarkerManager.topLinePreviewsNumber + 1 && _chosenPageIndex == MarkerManager.topLinePreviewsNumber)
					{
						multiplier = -1;
					}
					else
					{
						multiplier = 1;
					}
					
					_currentPageIndex = _chosenPageIndex;
					
					// Slides the marker off the screen vertically in half of changingPageTime,
					// keeping its x.
					HOTween.To(
						_cachedTransform,
						_wocSettings.changingPageTime * 0.5f,
						new TweenParms()
							.Prop("position", new Vector3(
								_cachedTransform.position.x,
								multiplier * (CamerasManager.main.CachedOrthoSize + _markerSize.y / 2) + CamerasManager.main.VerticalShift,
								_cachedTransform.position.z))
							.OnComplete(() =>
								{
									// Moves x to the chosen preview and y to the opposite
									// off-screen edge, then slides in for the remaining half.
									_cachedTransform.position = new Vector3(
										MarkerManager.PreviewsInfo[chosenPageIndex].bottomPosition.x,
										-1f * multiplier * (CamerasManager.main.CachedOrthoSize + _markerSize.y / 2) + CamerasManager.main.VerticalShift,
										_cachedTransform.position.z);
									MoveMarker(_wocSettings.changingPageTime * 0.5f, MarkerManager.PreviewsInfo[chosenPageIndex].bottomPosition);
								}
							)
					);
				}
				else
				{
					// A non-wrapping move; MoveMarker chooses a straight or stepped path from the
					// line and column of the current and chosen pages.
					MoveMarker(MarkerManager.PreviewsInfo[chosenPageIndex].bottomPosition);
				}
			}
			else
			{
				// Consumes the echo of the marker's own ChangePage broadcast, the same as in the
				// BigDevice branch.
				_wasUsed = false;
			}
		}
	}
	
	/// <summary>
	/// Вызывается во всех случаях, когда необходимо активировать или деактивировать закладку.
	/// </summary>
	private void ActivateMarker(EnumLibrary.ScreenType scrType)
	{
		// Only the Reader and Main screen types have an effect; any other screen type leaves the
		// marker unchanged.
		switch (scrType)
		{
		//активация распознавателей нажатий и перетаскиваний
		case EnumLibrary.ScreenType.Reader:
			// The setup runs once, on the first Reader notification, and is skipped on every later
			// one.
			if (!_wasActivated)
			{
				#region Инициализация
				_tapRecognizer = new TKTapRecognizer(2f, 10f);
				_tapRecognizer.numberOfTapsRequired = 1;
				_tapRecognizer.numberOfTouchesRequired = 1;
				TouchKit.addGestureRecognizer(_tapRecognizer);
				
				_panRecognizer = new TKPanRecognizer(0.1f);
				_panRecognizer.minimumNumberOfTouches = 1;
				_panRecognizer.maximumNumberOfTouches = 1;
				TouchKit.addGestureRecognizer(_panRecognizer);
				
				// Converts the bar height from world units to screen pixels, so the hit rectangles
				// and recognizer bounds match TouchKit and mouse coordinates.
				float screenBarHeight = AppState.bottomBarHeight * CamerasManager.main.WorldToScreenMultiplier;
				_markerSize = TextureLoader.TextureSizeInUnits(gameObject);
				// The array is sized to pagesInPack and filled by whichever layout branch follows.
				_previewsRects = new Rect[_wocSettings.pagesInPack];

				_trueScale = _cachedTransform.localScale;
				
				switch (markerType)
				{
				case DeviceInterfaceType.BigDevice:
					//корректная сдвижка закладки в поле зрение камеры
					float width = ((float)Screen.width / _wocSettings.pagesInPack);
					for (int i = 0; i < _wocSettings.pagesInPack; i++)
					{
						_previewsRects[i] = new Rect(i * width, 0, width, screenBarHeight);
					}
					
					// Both recognizers only respond inside the bottom bar strip.
					_panRecognizer.boundaryFrame = new TKRect(0, 0, Screen.width, screenBarHeight);
					_tapRecognizer.boundaryFrame = _panRecognizer.boundaryFrame;
					
					// The hit area is 100 units narrower and 20 units shorter than the marker's
					// texture, converted to pixels.
					_markerEdges = new ScreenRect(Camera.main.WorldToScreenPoint(_cachedTransform.position),
					                              (_markerSize.x - 100) * CamerasManager.main.WorldToScreenMultiplier,
					                              (_markerSize.y - 20) * CamerasManager.main.WorldToScreenMultiplier);
					
					
					// Sets every preview's resting y to 7 units above the middle of the bottom bar
					// and its z to the marker's z; this loop runs over pages 1 to pagesInPack.
					for (int i = 1; i <= _wocSettings.pagesInPack; i++)
					{
						MarkerManager.PreviewsInfo[i].bottomPosition = new Vector3
						(
							MarkerManager.PreviewsInfo[i].bottomPosition.x,
							CamerasManager.main.ScreenRectInUnits.yMin + AppState.bottomBarHeight / 2 + 7,
							_cachedTransform.position.z
						);
					}
					break;
				case DeviceInterfaceType.SmallDevice:
					//корректная сдвижка закладки в поле зрение камеры
					float sqareSide = screenBarHeight / 2;
					// The bar runs along the right edge in two columns, each half the bar wide,
					// with rows that split the screen height by topLinePreviewsNumber.
					float height = (float)Screen.height / MarkerManager.topLinePreviewsNumber;

					// Shrinks the marker when the camera is wider than the device aspect allows,
					// and never enlarges it; for example 1.5 / 1.78 gives a scale of about 0.84.
					float multiplier = CamerasManager.AspectsMaxValues[CamerasManager.DeviceAspect] / Camera.main.aspect;
					if (multiplier > 1)
						multiplier = 1;
					
					_cachedTransform.localScale = new Vector3(multiplier, multiplier, 1);
					_trueScale = _cachedTransform.localScale;
				
					for (int i = 0; i < _wocSettings.pagesInPack; i++)
					{
						// Page i + 1 gets a cell placed by its preview's column and line; with a
						// 200 px bar, column 2 starts 100 px from the right edge.
						_previewsRects[i] = new Rect(Screen.width - screenBarHeight + ((MarkerManager.PreviewsInfo[i + 1].column - 1) * sqareSide),
						                             (MarkerManager.PreviewsInfo[i + 1].line - 1) * height, 
						                             sqareSide,
						                             height);
					}
					
					// Both recognizers only respond inside the right-hand bar strip.
					_panRecognizer.boundaryFrame = new TKRect(Screen.width - screenBarHeight, 0, screenBarHeight, Screen.height);
					_tapRecognizer.boundaryFrame = _panRecognizer.boundaryFrame;

					// Here the hit area keeps the full texture width and is only 20 units shorter.
					_markerEdges = new ScreenRect(
						Camera.main.WorldToScreenPoint(_cachedTransform.position),
						(_markerSize.x) * CamerasManager.main.WorldToScreenMultiplier,
						(_markerSize.y - 20) * CamerasManager.main.WorldToScreenMultiplier);
					
					// Only z is changed here, so previews keep their own x and y on small devices.
					for (int i = 1; i <= _wocSettings.pagesInPack; i++)
					{
						MarkerManager.PreviewsInfo[i].bottomPosition = new Vector3
						(
							MarkerManager.PreviewsInfo[i].bottomPosition.x,
							MarkerManager.PreviewsInfo[i].bottomPosition.y,
							_cachedTransform.position.z
						);
					}
					break;
				}

				// Copies the idle scale; any selectedScale from the button widget's touch effect
				// then enlarges the copy for use while dragging.
				_touchScale = _trueScale;
				
				EmptyButtonWidget button = GetComponent<EmptyButtonWidget>();
				if (button != null)
				{
					button.RefreshWidgetScale();
					_touchScale.x *= button.widgetSettings.touchEffect.selectedScale.x;
					_touchScale.y *= button.widgetSettings.touchEffect.selectedScale.y;
				}
	
				//область, в пределах которой разрешено перетаскивать закладку
				ScreenRect previewMovementRect = new ScreenRect(MarkerManager.PreviewsInfo[MarkerManager.LastLeftPreview].bottomPosition.x,
				                                                MarkerManager.PreviewsInfo[MarkerManager.LastBottomPreview].bottomPosition.y,
				                                                MarkerManager.PreviewsInfo[MarkerManager.LastRightPreview].bottomPosition.x - MarkerManager.PreviewsInfo[MarkerManager.LastLeftPreview].bottomPosition.x,
				                                                MarkerManager.PreviewsInfo[MarkerManager.LastTopPreview].bottomPosition.y - MarkerManager.PreviewsInfo[MarkerManager.LastBottomPreview].bottomPosition.y);
				#endregion
				
				#region Делегаты-распознователи нажатий и перетаскиваний
				// Taps are ignored until the marker has appeared, while input is locked, or while
				// a move is playing; the touch must also fall inside the bar strip.
				_tapRecognizer.gestureRecognizedEvent += (r) =>
				{
					if (!_isActive || _onMouseUpLock || !_canTapBeRecognized)
						return;
				
					// InputMT.mousePosition, not the recognizer's own data, gives the screen point
					// that StopMovementWithTouchKit uses for Tap.
					Vector2 touch = new Vector2(InputMT.mousePosition.x, InputMT.mousePosition.y);
					
					if (!_tapRecognizer.boundaryFrame.Value.contains(touch))
						return;
					
					StopMovementWithTouchKit(TouchManager.TouchType.Tap);
				};

				// Captured by the pan handler and shared across its calls: the finger's offset
				// from the marker's centre at the moment of grabbing, so the marker does not jump
				// under the finger.
				Vector2 touchShift = Vector2.zero;
				_panRecognizer.gestureRecognizedEvent += (r) =>
				{
					if (!_isActive || _onMouseUpLock || !_canPanBeRecognized)
						return;
	
					// The first recognized pan event decides the grab: a start inside _markerEdges
					// grabs the marker, enlarges it and blocks taps; any other start fails the
					// gesture.
					if (!_canMove)
					{
						Vector2 touch = new Vector2(InputMT.mousePosition.x, InputMT.mousePosition.y);
						
						if (_markerEdges.Contains(touch))
						{
							
							// For example a touch at (510, 40) on a centre at (500, 30) stores
							// (10, 10), which is subtracted from every later touch.
							touchShift = touch - _markerEdges.center;
							_canMove = true;
							_cachedTransform.localScale = _touchScale;
							_canTapBeRecognized = false;
						}
						else
						{
							// Failing the gesture stops this pan, so dragging elsewhere on the bar
							// does not move the marker.
							_panRecognizer.state = TKGestureRecognizerState.FailedOrEnded;
						}
					}
					else
					{
						Vector2 touch = new Vector2(InputMT.mousePosition.x, InputMT.mousePosition.y);
						
						// Dragging outside the bar ends the pan and runs the completion handler
						// directly, so the marker snaps to a page instead of following the finger.
						if (!_panRecognizer.boundaryFrame.Value.contains(touch))
						{
							_panRecognizer.state = TKGestureRecognizerState.FailedOrEnded;
							OnPanGestureCompleteEvent(_panRecognizer);
							return;
						}
						
						// Each axis is converted separately with the other coordinate set to 0,
						// taking only x from the first point and only y from the second.
						Vector3 target = new Vector3(Camera.main.ScreenToWorldPoint(new Vector3(touch.x - touchShift.x, 0, 0)).x,
							                           Camera.main.ScreenToWorldPoint(new Vector3(0, touch.y - touchShift.y, 0)).y,
						                               _cachedTransform.position.z);
						
						// previewMovementRect, built once during setup, spans in world units from
						// the last left to the last right preview and from the last bottom to the
						// last top preview; the dragged position is kept inside it.
						target = previewMovementRect.KeepPointIn(target);
						
						_cachedTransform.position = target;
					}
				};
				// A normal pan release comes in here; the same handler is called directly when the
				// finger leaves the bar.
				_panRecognizer.gestureCompleteEvent += OnPanGestureCompleteEvent;
				
				// The LockMessage listener is added here rather than in Awake, so locking takes
				// effect only after the first Reader activation.
				Messenger.AddListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], OnLockMessage);
				
				_wasActivated = true;
				#endregion
			}
			break;
		//деактивация распознавателей
		case EnumLibrary.ScreenType.Main:
			// Hiding runs only if the marker has appeared; turning gestures off first stops input
			// during the linear exit, which takes 20% of changingSceneTime.
			if (_isActive)
			{
				_isActive = false;
				_canPanBeRecognized = false;
				_canTapBeRecognized = false;
				switch (markerType)
				{
				case DeviceInterfaceType.BigDevice:
					// Leaves sideways to the same edge it came in from, going past xMax by the hit
					// area's width in units.
					float sign = MarkerManager.PreviewsInfo[_currentPageIndex].column <= MarkerManager.topLinePreviewsNumber ? -1 : 1;
					HOTween.To(
						_cachedTransform,
						_wocSettings.changingSceneTime * 0.2f,
						new TweenParms()
							.Prop("position", new Vector3((CamerasManager.main.ScreenRectInUnits.xMax + _markerEdges.width / CamerasManager.main.WorldToScreenMultiplier) * sign,
						              _cachedTransform.position.y,
						              _cachedTransform.position.z))
							.Ease(EaseType.Linear)
						);
					break;
				case DeviceInterfaceType.SmallDevice:
					Vector3 target = MarkerManager.PreviewsInfo[_currentPageIndex].bottomPosition;
					float multiplier = MarkerManager.PreviewsInfo[_currentPageIndex].line < 3 ? -1 : 1;

					// Leaves vertically to the same side it came in from, mirroring the
					// SmallDevice fly-in; the next ChangePage will fly the marker in again because
					// _isActive is now false.
					target.y = (CamerasManager.main.CachedOrthoSize + _markerEdges.height / CamerasManager.main.WorldToScreenMultiplier) * multiplier + CamerasManager.main.VerticalShift;

					HOTween.To(
						_cachedTransform,
						_wocSettings.changingSceneTime * 0.2f,
						new TweenParms()
							.Prop("position", target)
							.Ease(EaseType.Linear)
						);
					break;
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// Делегат распознования прекращения перетаскивания.
	/// </summary>
	/// <param name="param">Детали прекращения распознавания</param>
	private void OnPanGestureCompleteEvent(TKPanRecognizer param)
	{
		// Uses the same guards as the gesture handlers; a pan that never grabbed the marker leaves
		// _canMove false and does nothing.
		if (!_isActive || _onMouseUpLock || !_canPanBeRecognized)
			return;

		if (_canMove)
		{
			// Restores the idle scale before choosing the drop page.
			_cachedTransform.localScale = _trueScale;
			StopMovementWithTouchKit(TouchManager.TouchType.Pan);
			_canMove = false;
		}
	}
	#endregion
	
	#region События, связанные с MonoBehaviour
	private void Awake()
	{
		// Settings are read before the device check, so the instance that is about to be disabled
		// has them too.
		_wocSettings = AppSettings.Instance.thisApp;
		
		// Only the controller matching the current device type stays active and subscribes to
		// notifications.
		if (markerType != CamerasManager.DeviceType)
		{
			gameObject.SetActive(false);
			return;
		}

		_cachedTransform = transform;

		// These three subscriptions come in pairs with the guarded removals in OnDestroy.
		Messenger.AddListener<int>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangePage], OnChangePage);
		Messenger.AddListener<EnumLibrary.ScreenType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen], ActivateMarker);
		Messenger.AddListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming], StartPuzzling);
	}
	
	/// <summary>
	/// Подготовка к режиму игры-пазла.
	/// </summary>
	/// <param name="isStarting">Входим даннный режим или выходим из него</param>
	private void StartPuzzling(bool isStarting)
	{
		// Entering puzzle mode moves the marker out of view relative to PuzzleStarter.puzzleCam;
		// leaving brings it back and then broadcasts an unlock.
		if (isStarting)
		{
			// Saved before the exit tween starts, so the SmallDevice return restores the resting
			// spot.
			_fixedPosition = _cachedTransform.position;
			if (CamerasManager.DeviceType == DeviceInterfaceType.BigDevice)
			{
				// Uses the same side rule as the fly-in, but against the puzzle camera's screen
				// rect, over 30% of preparingForPuzzlingTime.
				float sign = MarkerManager.PreviewsInfo[_currentPageIndex].column <= MarkerManager.topLinePreviewsNumber ? -1 : 1;
				HOTween.To(
					_cachedTransform,
					_wocSettings.preparingForPuzzlingTime * 0.3f,
					new TweenParms()
						.Prop("position", new Vector3((PuzzleStarter.puzzleCam.ScreenRect.xMax + _markerEdges.width / PuzzleStarter.puzzleCam.WorldToScreenMultiplier) * sign,
					              _cachedTransform.position.y,
					              _cachedTransform.position.z))
						.Ease(EaseType.Linear)
				);
			}
			else
			{
				// Leaves up or down by the same line rule, just past the puzzle camera's
				// half-height, over 60% of preparingForPuzzlingTime.
				Vector3 target = MarkerManager.PreviewsInfo[_currentPageIndex].bottomPosition;
				float multiplier = MarkerManager.PreviewsInfo[_currentPageIndex].line < 3 ? -1 : 1;

				target.y = (PuzzleStarter.puzzleCam.HalfHeight + _markerEdges.height / PuzzleStarter.puzzleCam.WorldToScreenMultiplier) * multiplier + PuzzleStarter.puzzleCam.VerticalShift;
				
				HOTween.To(
					_cachedTransform,
					_wocSettings.preparingForPuzzlingTime * 0.6f,
					new TweenParms()
						.Prop("position", target)
				);
			}
		}
		else
		{
			if (CamerasManager.DeviceType == DeviceInterfaceType.BigDevice)
			{
				// The unlock broadcast runs only when the whole return sequence has finished.
				Sequence s = new Sequence(new SequenceParms().OnComplete(() => { Messenger.Broadcast<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], false); }));
				float tweenTime = _wocSettings.preparingForPuzzlingTime * 0.5f;

				Vector3 target = _cachedTransform.position;
				// Same overshoot as MoveMarker: 10 units past the chosen preview in the direction
				// of travel, then a settle back.
				float multiplier = Mathf.Sign(MarkerManager.PreviewsInfo[_chosenPageIndex].bottomPosition.x - _cachedTransform.position.x);
				
				target.x = MarkerManager.PreviewsInfo[_chosenPageIndex].bottomPosition.x + multiplier * 10;
				
				// With preparingForPuzzlingTime 2: a 1 s wait, 0.7 s overshoot, 0.05 s pause and
				// 0.25 s settle.
				s.AppendInterval(_wocSettings.preparingForPuzzlingTime * 0.5f);
				s.Append(HOTween.To(
					_cachedTransform,
					tweenTime * 0.7f,
					new TweenParms().Prop("position", target).Ease(EaseType.EaseOutQuad)
				));
				s.AppendInterval(tweenTime * 0.05f);
				s.Append(HOTween.To(
					_cachedTransform,
					tweenTime * 0.25f,
					new TweenParms().Prop("position", MarkerManager.PreviewsInfo[_chosenPageIndex].bottomPosition).Ease(EaseType.EaseOutQuad)
				));
				s.Play();
			}
			else
			{
				// Returns to the saved position after waiting half of preparingForPuzzlingTime,
				// then unlocks input.
				HOTween.To(
					_cachedTransform,
					_wocSettings.preparingForPuzzlingTime * 0.5f,
					new TweenParms()
						.Prop("position", _fixedPosition)
						.Delay(_wocSettings.preparingForPuzzlingTime * 0.5f)
						.OnComplete(() => {Messenger.Broadcast<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], false);})
				);
			}
		}	
	}
	
	/// <summary>
	/// Останавливает перетаскивание или нажатие закладки с помощью TouchKit.
	/// </summary>
	/// <param name="touchType">Тип распознанного TouchKit касания (нажатие или перетаскивание)</param>
	private void StopMovementWithTouchKit(TouchManager.TouchType touchType)
	{
		bool isReachedNewPlace = false;

		Vector3 touchPosition = Vector3.zero;
		// A tap uses the finger's screen point; a pan uses the marker's current screen position,
		// since the marker was dragged there.
		switch (touchType)
		{
		//в случае нажатия полученные координаты нажатия принимаются как координаты для размещения закладки
		case TouchManager.TouchType.Tap:
			touchPosition = InputMT.mousePosition;
			break;
		//в случае перетаскивания результирующую позицию закладки необходимо найти, 
		//чтобы выполнить необходимые проверки, получая mouseUp
		case TouchManager.TouchType.Pan:
			touchPosition = Camera.main.WorldToScreenPoint(_cachedTransform.position);
			break;
		}

		int chosenPageIndex = -1;
		float widen = 0;
		int count = 0;

		// Tries up to 11 times (count 0 to 10) to find a preview cell, pulling the point back into
		// the bar and nudging it further each time.
		while (chosenPageIndex == -1 && count <= 10)
		{
			// The nudge builds up over passes: the point moves by 0, 5, 15, 30… and the
			// containment test adds widen again, so it checks offsets of 0, 10, 25, 45….
			touchPosition.x += widen;
			touchPosition.y += widen;
			
			// Only one axis is pulled back per pass because of the else-if chain, to 5 px inside
			// the outermost rows or columns; the Last*Preview values are page numbers, hence the
			// -1.
			if (touchPosition.y >= _previewsRects[MarkerManager.LastTopPreview - 1].yMax)
			{
				touchPosition.y = _previewsRects[MarkerManager.LastTopPreview - 1].yMax - 5;
			}
			else if (touchPosition.y <= _previewsRects[MarkerManager.LastBottomPreview - 1].yMin)
			{
				touchPosition.y = _previewsRects[MarkerManager.LastBottomPreview - 1].yMin + 5;
			}
			else if (touchPosition.x >= _previewsRects[MarkerManager.LastRightPreview - 1].xMax)
			{
				touchPosition.x = _previewsRects[MarkerManager.LastRightPreview - 1].xMax - 5;
			}
			else if (touchPosition.x <= _previewsRects[MarkerManager.LastLeftPreview - 1].xMin)
			{
				touchPosition.x = _previewsRects[MarkerManager.LastLeftPreview - 1].xMin + 5;
			}
			
			// The first cell that contains the point wins, and the array slot is turned back into
			// a 1-based page.
			for (int i = 0; i < _wocSettings.pagesInPack; i++)
			{
				if (_previewsRects[i].Contains(new Vector2(touchPosition.x + widen, touchPosition.y + widen)))
				{
					chosenPageIndex = i + 1;
					break;
				}
			}
			count++;
			widen += 5;
		}
		// If no cell is found after all passes, the marker is left where it is and no page change
		// is sent.
		if (chosenPageIndex == -1)
			return;
		
		// A different page means a real choice; a pan dropped on the current page is a return; a
		// tap on the current page does nothing.
		if (_currentPageIndex != chosenPageIndex)
		{
			_chosenPageIndex = chosenPageIndex;
			isReachedNewPlace = true;
		}
		else if (touchType == TouchManager.TouchType.Pan)
		{
			// MoveMarker reacts to this flag by locking input and not broadcasting ChangePage.
			_returningAction = true;
			isReachedNewPlace = true;
		}
		
		if (isReachedNewPlace)
		{
			// Marks the move as user-made, so MoveMarker broadcasts ChangePage and the echo in
			// OnChangePage is ignored.
			_wasUsed = true;
			// For a pan the current index is updated first, so SmallDevice MoveMarker sees the
			// same line and tweens straight back from the drop point; a tap keeps the old index so
			// the path can follow the lines.
			if (touchType == TouchManager.TouchType.Pan)
			{
				_currentPageIndex = _chosenPageIndex;
			}
			MoveMarker(MarkerManager.PreviewsInfo[_chosenPageIndex].bottomPosition);
		}
	}
	#endregion
	#region Вспомогательные функции
	/// <summary>
	/// Перемещает закладку из одной позиции в другую.
	/// </summary>
	private void MoveMarker(float time, Vector3 target, float delay)
	{
		// Gestures stay off for the whole sequence, including the delay, and are turned back on
		// only in OnComplete.
		_canTapBeRecognized = false;
		_canPanBeRecognized = false;
		Sequence s = new Sequence(new SequenceParms().OnComplete(() =>
		{
			// The hit area follows the marker's new screen position; if this were skipped, the
			// next pan would test the old spot.
			_markerEdges.Refresh(Camera.main.WorldToScreenPoint(_cachedTransform.position));
			_canPanBeRecognized = true;
			_canTapBeRecognized = true;
			if (!_isActive)
			{
				_isActive = true;
			}
			if (_returningAction)
			{
				Messenger.Broadcast<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], false);
				_returningAction = false;
			}
			// The chosen page becomes current only after the animation has ended.
			_currentPageIndex = _chosenPageIndex;
		}));
		
		// The delay comes before every tween; the appearance calls pass 40% of changingSceneTime
		// here.
		s.AppendInterval(delay);
		switch (markerType)
		{
		case DeviceInterfaceType.BigDevice:
			// Far moves (more than 20 units) overshoot by 10 units in the direction of travel over
			// 70% of the time, pause for 5% and settle for 25%; near moves use one tween to the
			// preview.
			if (Mathf.Abs(MarkerManager.PreviewsInfo[_chosenPageIndex].bottomPosition.x - _cachedTransform.position.x) > 20)
			{
				float sign = Mathf.Sign(MarkerManager.PreviewsInfo[_chosenPageIndex].bottomPosition.x - _cachedTransform.position.x);
				target.x = MarkerManager.PreviewsInfo[_chosenPageIndex].bottomPosition.x + sign * 10;

				s.Append(HOTween.To(
					_cachedTransform,
					time * 0.7f,
					new TweenParms().Prop("position", target).Ease(EaseType.EaseOutQuad)
				));
				s.AppendInterval(time * 0.05f);
				s.Append(HOTween.To(
					_cachedTransform,
					time * 0.25f,
					new TweenParms().Prop("position", MarkerManager.PreviewsInfo[_chosenPageIndex].bottomPosition).Ease(EaseType.EaseOutQuad)
				));
			}
			else
			{
				s.Append(HOTween.To(
					_cachedTransform,
					time,
					new TweenParms().Prop("position", MarkerManager.PreviewsInfo[_chosenPageIndex].bottomPosition).Ease(EaseType.EaseOutQuad)
				));
			}
			break;
		case DeviceInterfaceType.SmallDevice:
			// The same line or column, which includes a first appearance where current equals
			// chosen, gets a single tween to the target.
			if (MarkerManager.PreviewsInfo[_currentPageIndex].line == MarkerManager.PreviewsInfo[_chosenPageIndex].line ||
				MarkerManager.PreviewsInfo[_currentPageIndex].column == MarkerManager.PreviewsInfo[_chosenPageIndex].column)
			{
				s.Append(HOTween.To(
					_cachedTransform, 
					time,
					new TweenParms().Prop("position", target).Ease(EaseType.EaseOutQuint)
					));
			}
			else
			{
				// Otherwise the path goes through intermediate previews using 5-page arithmetic;
				// for current 2 and chosen 9 this gives 4 - 2 = 2, widen 1, step to 3, cross to 3
				// + 5 = 8, then 8 → 9, so lines is 3 and each step takes time / 3.
				int colsProjection = ((_chosenPageIndex % 5 == 0) ? 5 : (_chosenPageIndex % 5)) - ((_currentPageIndex % 5 == 0) ? 5 : (_currentPageIndex % 5));
				
				//дополнительный переход страницы
				int widen = colsProjection % 2 == 0 ? colsProjection / 2 : ((Mathf.Abs(colsProjection) / 2) + 1) * (int)Mathf.Sign(colsProjection);
				//след. страница
				int chosenRelativeTo1 = _currentPageIndex + widen;
				//страница, которая получается по достижении обратной строки
				int currentRelativeTo2 = chosenRelativeTo1 < 5 ? chosenRelativeTo1 * 2 + 5 - chosenRelativeTo1 : chosenRelativeTo1 % 5 == 0 ? chosenRelativeTo1 == 5 ? 10 : 5 : chosenRelativeTo1 % 5;
				//полное количество шагов для достижения страницы
				int lines = Mathf.Abs(chosenRelativeTo1 - _currentPageIndex) + Mathf.Abs(currentRelativeTo2 - _chosenPageIndex) + 1;
	
				// For two steps the crossing point is instead the page 5 away from the current
				// one; for example current 3 and chosen 9 go 3 → 8 → 9, each step taking half the
				// time.
				if (Mathf.Abs(lines) == 2)
				{
					chosenRelativeTo1 = _currentPageIndex <= 5 ? _currentPageIndex + 5 : _currentPageIndex - 5;
					s.Append(HOTween.To(
						_cachedTransform,
						time * 0.5f,
						new TweenParms()
							.Prop("position", MarkerManager.PreviewsInfo[chosenRelativeTo1].bottomPosition)
							.Ease(EaseType.Linear)
					));
					s.Append(HOTween.To(
						_cachedTransform,
						time * 0.5f,
						new TweenParms()
							.Prop("position", target)
							.Ease(EaseType.Linear)
					));
				}
				else
				{
					float lineTime = time / lines;

					s.Append(HOTween.To(
							_cachedTransform, 
							Mathf.Abs(chosenRelativeTo1 - _currentPageIndex) * lineTime,
							new TweenParms()
								.Prop("position", MarkerManager.PreviewsInfo[chosenRelativeTo1].bottomPosition)
								.Ease(EaseType.Linear)
						));
					s.Append(HOTween.To(
						_cachedTransform, 
						lineTime,
						new TweenParms()
							.Prop("position", MarkerManager.PreviewsInfo[currentRelativeTo2].bottomPosition)
							.Ease(EaseType.Linear)
					));
					s.Append(HOTween.To(
						_cachedTransform, 
						Mathf.Abs(currentRelativeTo2 - _chosenPageIndex) * lineTime,
						new TweenParms()
							.Prop("position", target)
							.Ease(EaseType.Linear)
					));
				}
			}
			break;
		}

		// The broadcast happens while the tween is still playing, not when it completes.
		if (_isActive)
		{
			if (_wasUsed)
			{
				if (!_returningAction)
				{
					// Tells other listeners the user picked this page; this instance's own
					// OnChangePage receives it and only clears _wasUsed.
					Messenger.Broadcast<int>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangePage], _chosenPageIndex);
				}
				else
				{
					// Locks input through this instance's own LockMessage listener until
					// OnComplete unlocks it; _wasUsed is cleared here because no ChangePage echo
					// will come to clear it.
					Messenger.Broadcast<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], true);
					_wasUsed = false;
				}
			}
		}
		s.Play();
	}

	private void MoveMarker(Vector3 target, float delay)
	{
		// The shorter overloads use changingPageTime as the default duration and 0 as the default
		// delay.
		MoveMarker(_wocSettings.changingPageTime, target, delay);
	}
	
	private void MoveMarker(float time, Vector3 target)
	{
		MoveMarker(time, target, 0);
	}
	
	private void MoveMarker(Vector3 target)
	{
		MoveMarker(_wocSettings.changingPageTime, target, 0);
	}
	#endregion

	private void Update()
	{
		// While input is locked, a tap or pan that has just begun is cancelled, but only when
		// recognition is otherwise allowed.
		if (_canTapBeRecognized && _tapRecognizer.state == TKGestureRecognizerState.Began && _onMouseUpLock)
			_tapRecognizer.state = TKGestureRecognizerState.FailedOrEnded;
		
		if (_canPanBeRecognized && _panRecognizer.state == TKGestureRecognizerState.Began && _onMouseUpLock)
			_panRecognizer.state = TKGestureRecognizerState.FailedOrEnded;
	}
	
	private void OnDestroy()
	{
		// Recognizers exist only after the first Reader activation, so each one is removed only if
		// it was created.
		if (_tapRecognizer != null)
		{
			TouchKit.removeGestureRecognizer(_tapRecognizer);
			_tapRecognizer = null;
		}
		
		if (_panRecognizer != null)
		{
			TouchKit.removeGestureRecognizer(_panRecognizer);
			_panRecognizer = null;
		}
		
		// Each removal is guarded by a check that the notification still has an entry in
		// Messenger.eventTable.
		if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangePage]))
		{
			Messenger.RemoveListener<int>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangePage], OnChangePage);
		}
		
		if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage]))
		{
			Messenger.RemoveListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], OnLockMessage);
		}
		
		if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen]))
		{
			Messenger.RemoveListener<EnumLibrary.ScreenType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen], ActivateMarker);
		}
		
		if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming]))
		{
			Messenger.RemoveListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming], StartPuzzling);
		}
	}
}
