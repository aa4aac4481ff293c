/*
 * Shows one illustrated page at a time and plays its voice and car-sound clips. It moves two
 * cached page objects and two divider strips with HOTween. Every action arrives as a Messenger
 * notification registered in Awake. A ChangePage number goes through LoadPageContent, which locks
 * input, registers audio and starts AsyncImageLoad. AsyncImageLoad hands the texture to
 * ChangingPageEffect, which slides between pages while _isActive is set, or otherwise brings the
 * first page in from off screen and only then marks the controller active. GoHome and
 * StartPuzzling move the shown page away and back, and Start must follow Awake because it turns
 * the sizes measured there into the positions every animation uses.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using System.Linq;

/// <summary>
/// Expects child objects named "page1", "page2" and "divider" under this transform. All animation
/// targets are in world space and are computed from this transform's position and scale in Start.
/// </summary>
public class PageController : MonoBehaviour {
	/// <summary>
	/// Settings cached once in Awake. They supply the resource path pieces (uriContent, uriPages,
	/// uriVoice, uriCarSounds), the page count and every timing used by the animations.
	/// </summary>
	private AppSettings.ThisAppSettings _wocSettings;
	
	/// <summary>
	/// Pack whose name prefixes every audio key and resource path. It changes through
	/// OnActivateNewPack, but the two audio categories below keep the name they were created with
	/// on first access, because they are only built while null.
	/// </summary>
	private PacksManager.NamesEnum _activePackName;
	
	/// <summary>
	/// Number of the page on screen, from 1 to pagesInPack as the swipe handlers wrap it. It is -1
	/// until the first ChangePage completes.
	/// </summary>
	private int _activePageIndex = -1;
	
	private Transform _parentTransform;
	
	/// <summary>
	/// Two page objects used in turn: one is on screen and the other carries the incoming
	/// illustration. _activePageObj is 0 or 1 and marks the one that is, or is becoming, the shown
	/// page.
	/// </summary>
	private CachedGOComponents[] _pagesComponents;
	/// <summary>
	/// Until the end of Start this holds the unscaled full texture size. Start then rescales it and
	/// halves it into a real half-size.
	/// </summary>
	private Vector2 _pageHalfSize;
	private Vector3 _pageScale;
	private int _activePageObj;
	
	/// <summary>
	/// On a big device both strips are vertical and frame the page's left and right edges, with
	/// index 0 kept on the left. On a small device index 0 stays vertical and index 1 is rotated to
	/// lie horizontally.
	/// </summary>
	private GameObject[] _dividers;
	/// <summary>
	/// Texture size of the divider in units. The x component is used as the strip thickness in
	/// every direction, including for the rotated horizontal strip.
	/// </summary>
	private Vector2 _stripSize;
	
	/// <summary>
	/// Centre and the four neighbouring slots. Each neighbour is one full page (plus a strip on
	/// small devices) away from the centre, and all are computed in Start.
	/// </summary>
	private Vector3 _centerTarget;
	private Vector3 _topTarget;
	private Vector3 _bottomTarget;
	private Vector3 _leftTarget;
	private Vector3 _rightTarget;
	private EaseType _easeType = EaseType.EaseOutQuint;
	
	private AudioCategory _carSoundsCategory;
	
	/// <summary>
	/// Created lazily as "pack name + uriCarSounds" so that CreateAudioItems and the volume
	/// settings share one category.
	/// </summary>
	private AudioCategory CarSoundsCategory {
		get {
			if (_carSoundsCategory == null)	{
				_carSoundsCategory = AudioController.NewCategory(PacksManager.NamesDictionary[_activePackName].name + _wocSettings.uriCarSounds);
			}
			return _carSoundsCategory;
		}
	}
	
	private AudioCategory _voiceCategory;
	
	/// <summary>
	/// Same lazy pattern as the car-sound category, under the uriVoice suffix.
	/// </summary>
	private AudioCategory VoiceCategory {
		get {
			if (_voiceCategory == null)	{
				_voiceCategory = AudioController.NewCategory(PacksManager.NamesDictionary[_activePackName].name + _wocSettings.uriVoice);
			}
			return _voiceCategory;
		}
	}
	
	/// <summary>
	/// True whenever the current UI language is not ru. It stops voice clips from being loaded or
	/// played and switches the automatic sound to the car clip.
	/// </summary>
	private bool _voiceLock;
	private string _voicePath;
	private string _carSoundsPath;
	
	/// <summary>
	/// Seconds AsyncImageLoad spent fetching the last illustration. It is subtracted from the entry
	/// delay so slow loads don't add to the wait.
	/// </summary>
	private float _loadingTime;
	/// <summary>
	/// The swipe boundary is computed once, on the first completed entry animation, and then this
	/// flag is cleared.
	/// </summary>
	private bool _setRecognizers = true;
	
	
	/// <summary>
	/// The audio key is the pack name + uriVoice + page number. Playback happens only if
	/// CreateAudioItems registered that key.
	/// </summary>
	private void PlayVoice(int chosenPageIndex) {		
		if (!_voiceLock && AudioController.GetAudioItem(PacksManager.NamesDictionary[_activePackName].name + _wocSettings.uriVoice + chosenPageIndex) != null) {
			AudioController.Play(PacksManager.NamesDictionary[_activePackName].name + _wocSettings.uriVoice + chosenPageIndex);
		}
	}
	
	/// <summary>
	/// Won't restart a clip that is still playing, so repeated taps don't stack copies of the same
	/// car sound.
	/// </summary>
	private void PlayCarSound(int chosenPageIndex) {
		if (AudioController.GetAudioItem(PacksManager.NamesDictionary[_activePackName].name + _wocSettings.uriCarSounds + chosenPageIndex) != null && 
			!AudioController.IsPlaying(PacksManager.NamesDictionary[_activePackName].name + _wocSettings.uriCarSounds + chosenPageIndex)) {
			AudioController.Play(PacksManager.NamesDictionary[_activePackName].name + _wocSettings.uriCarSounds + chosenPageIndex);
		}
	}
	
	/// <summary>
	/// Played when a page settles: the voice when voices are allowed, otherwise the car sound in
	/// its place.
	/// </summary>
	private void AutoLaunchSound(int chosenPageIndex) {
		if (!_voiceLock) {
			PlayVoice(chosenPageIndex);
		}
		else {
			PlayCarSound(chosenPageIndex);
		}
	}
	
	/// <summary>
	/// `time` is the fade-out duration passed to AudioController.Stop. Nothing happens if the clip
	/// is not playing.
	/// </summary>
	private void StopVoice(int chosenPageIndex, float time) {
		if (AudioController.IsPlaying(PacksManager.NamesDictionary[_activePackName].name + _wocSettings.uriVoice + chosenPageIndex))	{
			AudioController.Stop(PacksManager.NamesDictionary[_activePackName].name + _wocSettings.uriVoice + chosenPageIndex, time);
		}
	}
	
	private void StopCarSound(int chosenPageIndex, float time) {
		if (AudioController.IsPlaying(PacksManager.NamesDictionary[_activePackName].name + _wocSettings.uriCarSounds + chosenPageIndex))	{
			AudioController.Stop(PacksManager.NamesDictionary[_activePackName].name + _wocSettings.uriCarSounds + chosenPageIndex, time);
		}
	}
	
	private void StopAllSounds(int chosenPageIndex, float time) {
		StopVoice(chosenPageIndex, time);
		StopCarSound(chosenPageIndex, time);
	}
	
	
	/// <summary>
	/// Registers the page's clips with AudioController once per key, loading each from Resources at
	/// uriContent + key. A missing car clip logs an error and still lets the voice be tried; a
	/// missing voice logs and returns.
	/// </summary>
	private void CreateAudioItems(int pageIndex) {
		//Car sounds
		string path = PacksManager.NamesDictionary[_activePackName].name + _wocSettings.uriCarSounds + pageIndex;
		if (AudioController.GetAudioItem(path) == null) {
			AudioClip asset = Resources.Load(_wocSettings.uriContent + path) as AudioClip;
			if (asset == null) {
				Debug.LogError("Can not find audio clip by path: " + _wocSettings.uriContent + path);
			}
			else {
				AudioController.AddToCategory(CarSoundsCategory, asset, path);
			}
		}
		
		//Voice
		if (_voiceLock) return;
		path = PacksManager.NamesDictionary[_activePackName].name + _wocSettings.uriVoice + pageIndex;
		if (AudioController.GetAudioItem(path) == null) {
			AudioClip asset = Resources.Load(_wocSettings.uriContent + path) as AudioClip;
			if (asset == null) {
				Debug.LogError("Can not find audio clip by path: " + _wocSettings.uriContent + path);
				return;
			}
			AudioController.AddToCategory(VoiceCategory, asset, path);
		}
	}
	
	
	/// <summary>
	/// Two modes. While _isActive, it swaps from the shown page to chosenPageIndex by sliding both
	/// page objects and the dividers. Otherwise it is the first entry after the home screen: it
	/// drops the new page in from off screen, and only when that finishes does it enable input and
	/// mark the controller active. Every path ends with a LockMessage(false) broadcast in a tween
	/// callback, which releases the lock taken in LoadPageContent.
	/// </summary>
	private void ChangingPageEffect(int chosenPageIndex, Texture newIllustration) {
		if (_isActive) {
			// The old page's audio fades out over half of the slide duration.
			StopAllSounds(_activePageIndex, _wocSettings.changingPageTime * 0.5f);
			
			//Preparing for changing page
			int prevObj = _activePageObj; //Save index of old(current) page gameobject
			// Flips to the spare object, so the illustration loads into the page that is about to
			// slide in while the old one keeps its texture.
			_activePageObj = (_activePageObj == 0) ? 1 : 0; //Make new page gameobject active
			if (newIllustration != null) {
				_pagesComponents[_activePageObj].c_renderer.material.mainTexture = newIllustration;
			}
			
			if (CamerasManager.DeviceType == DeviceInterfaceType.BigDevice) {
				int complexDividerIndex = 0;
				// Time for the strip to travel half its own width at the average page speed.
				// Example: a page half-width of 2 with changingPageTime 1 gives a speed of 4 units
				// per second; a strip 0.2 wide then gives 0.1 / 4 = 0.025 s.
				float hideTime = _stripSize.x / 2 / (Mathf.Abs(_leftTarget.x - _centerTarget.x) / _wocSettings.changingPageTime);
				Vector3 prevPageTarget;
				// A lower page number enters from the left and pushes everything right, except
				// that a swipe from 10 to 1 counts as forward and a swipe from 1 to 10 counts as
				// backward. Example: 3 to 2 enters from the left; 10 to 1 by swipe enters from the
				// right.
				if ((_activePageIndex > chosenPageIndex && 
					!(_activePageIndex == 10 && chosenPageIndex == 1 && _isSwipe)) || 
					(_activePageIndex == 1 && chosenPageIndex == 10 && _isSwipe)) {
					complexDividerIndex = 1;
					_pagesComponents[_activePageObj].c_transform.position = _leftTarget;
					prevPageTarget = _rightTarget;
				}
				else {
					complexDividerIndex = 0;
					_pagesComponents[_activePageObj].c_transform.position = _rightTarget;
					prevPageTarget = _leftTarget;
				}
				
				// +1 when everything moves right (the new page comes from the left) and -1 when
				// everything moves left.
				float directionMultiplier = complexDividerIndex == 1 ? 1 : -1;
				
				// The trailing strip crosses the whole page and ends on the far edge of the centre
				// slot, where it becomes the new page's outer edge.
				HOTween.To(_dividers[complexDividerIndex == 1 ? 0 : 1].transform, _wocSettings.changingPageTime, new TweenParms()
					.Prop("position", new Vector3(_centerTarget.x + directionMultiplier * _pageHalfSize.x, _dividers[complexDividerIndex == 1 ? 0 : 1].transform.position.y, _dividers[complexDividerIndex == 1 ? 0 : 1].transform.position.z))
					.Ease(_easeType)
				);
				
				// The leading strip first moves half a strip beyond the edge it sits on. Then, in
				// the callback, it jumps to the incoming page's near edge and rides in with it for
				// the rest of the slide time.
				HOTween.To(
					_dividers[complexDividerIndex].transform, 
					hideTime, 
					new TweenParms()
					.Prop (
						"position", 
						new Vector3(
							_centerTarget.x + directionMultiplier * (_pageHalfSize.x + _stripSize.x / 2), 
							_dividers[complexDividerIndex].transform.position.y, 
							_dividers[complexDividerIndex].transform.position.z
						)
					)
					.OnComplete(() => {
						// Repositioned from the incoming page's current x, so the jump lands on
						// that page's edge wherever the page has moved during hideTime.
						_dividers[complexDividerIndex].transform.position = new Vector3(
							_pagesComponents[_activePageObj].c_transform.position.x - directionMultiplier * _pageHalfSize.x, 
							_dividers[complexDividerIndex].transform.position.y, 
							_dividers[complexDividerIndex].transform.position.z
						);
						HOTween.To(
							_dividers[complexDividerIndex].transform, 
							_wocSettings.changingPageTime - hideTime, 
							new TweenParms()
							.Prop(
								"position", 
								new Vector3(
									_centerTarget.x - directionMultiplier * _pageHalfSize.x, 
									_dividers[complexDividerIndex].transform.position.y, 
									_dividers[complexDividerIndex].transform.position.z
								)
							)
							.Ease(_easeType)
						);
					})
				);
				
				HOTween.To(
					_pagesComponents[prevObj].c_transform, 
					_wocSettings.changingPageTime, 
					new TweenParms().Prop("position", prevPageTarget)
					.Ease(_easeType)
				);
				
				HOTween.To(
					_pagesComponents[_activePageObj].c_transform, 
					_wocSettings.changingPageTime, 
					new TweenParms()
					.Prop("position", _centerTarget)
					.Ease(_easeType)
					.OnComplete(() => {
						AutoLaunchSound(chosenPageIndex);
						// The strips have traded sides during the slide. Swapping the array
						// entries keeps index 0 as the left strip for the next change.
						GameObject tmp1 = _dividers[0];
						_dividers[0] = _dividers[1];
						_dividers[1] = tmp1;
						Messenger.Broadcast<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], false);
					})
				);
			}
			else if (CamerasManager.DeviceType == DeviceInterfaceType.SmallDevice) {
				// Small devices lay pages out as two halves of pagesInPack/2. These indices say
				// which half the old and new pages belong to.
				int prevDividerIndex = _activePageIndex <= _wocSettings.pagesInPack / 2 ? 0 : 1;
				int futureDividerIndex = chosenPageIndex <= _wocSettings.pagesInPack / 2 ? 0 : 1;
				
				// Position within the half, 1 to pagesInPack/2. Example: with 10 pages, page 7
				// gives 7 % 5 = 2 and page 5 gives 0, which becomes 5.
				int prevBarIndex = ((_activePageIndex % (_wocSettings.pagesInPack / 2)) == 0) ? _wocSettings.pagesInPack / 2 : (_activePageIndex % (_wocSettings.pagesInPack / 2));
				int futureBarIndex = ((chosenPageIndex % (_wocSettings.pagesInPack / 2)) == 0) ? _wocSettings.pagesInPack / 2 : (chosenPageIndex % (_wocSettings.pagesInPack / 2));
				
				// A horizontal slide is used when both pages sit on the same line, or when the
				// change came from a left or right swipe.
				if (MarkerManager.PreviewsInfo[_activePageIndex].line == MarkerManager.PreviewsInfo[chosenPageIndex].line || 
					(_isSwipe && (_swipeRecognizer.completedSwipeDirection == TKSwipeDirection.Left || 
					_swipeRecognizer.completedSwipeDirection == TKSwipeDirection.Right))) {
					Vector3 prevPageTarget;
					Vector3 dividerTarget = _dividers[0].transform.position;
					// The new page comes from the left when it is lower on the same line, or when
					// a swipe goes to a higher page number on a different bar.
					if ((_activePageIndex > chosenPageIndex && MarkerManager.PreviewsInfo[_activePageIndex].line == MarkerManager.PreviewsInfo[chosenPageIndex].line) || 
						(_isSwipe && _activePageIndex < chosenPageIndex && futureBarIndex != prevBarIndex)) {
						_pagesComponents[_activePageObj].c_transform.position = _leftTarget;
						prevPageTarget = _rightTarget;
						// The vertical strip starts just outside the old page's left edge and
						// crosses to just outside its right edge (or the mirror of that), sweeping
						// across with the pages.
						_dividers[0].transform.position = new Vector3(_centerTarget.x - _pageHalfSize.x - _stripSize.x / 2, _dividers[0].transform.position.y, _dividers[0].transform.position.z);
						dividerTarget.x = _centerTarget.x + _pageHalfSize.x + _stripSize.x / 2;
					}
					else {
						_pagesComponents[_activePageObj].c_transform.position = _rightTarget;
						prevPageTarget = _leftTarget;
						_dividers[0].transform.position = new Vector3(_centerTarget.x + _pageHalfSize.x + _stripSize.x / 2, _dividers[0].transform.position.y, _dividers[0].transform.position.z);
						dividerTarget.x = _centerTarget.x - _pageHalfSize.x - _stripSize.x / 2;
					}
					
					HOTween.To(
						_dividers[0].transform, 
						_wocSettings.changingPageTime, 
						new TweenParms()
						.Prop("position", dividerTarget)
						.Ease(_easeType)
					);
					
					HOTween.To(
						_pagesComponents[prevObj].c_transform, 
						_wocSettings.changingPageTime, 
						new TweenParms().Prop("position", prevPageTarget)
						.Ease(_easeType)
					);
					
					HOTween.To(
						_pagesComponents[_activePageObj].c_transform, 
						_wocSettings.changingPageTime, 
						new TweenParms()
						.Prop("position", _centerTarget)
						.Ease(_easeType)
						.OnComplete(() => {
							AutoLaunchSound(chosenPageIndex);
							Messenger.Broadcast<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], false);
						})
					);
				}
				else if ((((_activePageIndex % 5 == 0 ? 5 : _activePageIndex % 5) > (chosenPageIndex % 5 == 0 ? 5 : chosenPageIndex % 5)) && 
					_isSwipe && _swipeRecognizer.completedSwipeDirection != TKSwipeDirection.Down) || 
					(((_activePageIndex % 5 == 0 ? 5 : _activePageIndex % 5) > (chosenPageIndex % 5 == 0 ? 5 : chosenPageIndex % 5)) && 
					!_isSwipe) || (_isSwipe && _swipeRecognizer.completedSwipeDirection == TKSwipeDirection.Up 
					&& prevDividerIndex != futureDividerIndex)) {
					// The horizontal strip starts just below the centre page and ends just above
					// it. _stripSize.x is used for its thickness because it is rotated.
					_dividers[1].transform.position = new Vector3(_dividers[1].transform.position.x, _centerTarget.y - _pageHalfSize.y - _stripSize.x / 2, _dividers[1].transform.position.z);
					_pagesComponents[_activePageObj].c_transform.position = _bottomTarget;
					HOTween.To(
						_dividers[1].transform, 
						_wocSettings.changingPageTime, 
						new TweenParms().Prop("position", new Vector3(_dividers[1].transform.position.x, _centerTarget.y + _pageHalfSize.y + _stripSize.x / 2, _dividers[1].transform.position.z))
						.Ease(_easeType)
					);
					HOTween.To(
						_pagesComponents[prevObj].c_transform, 
						_wocSettings.changingPageTime, 
						new TweenParms().Prop("position", _topTarget)
						.Ease(_easeType)
					);
					HOTween.To(
						_pagesComponents[_activePageObj].c_transform, 
						_wocSettings.changingPageTime, 
						new TweenParms().Prop("position", _centerTarget)
						.Ease(_easeType)
						.OnComplete(() => {
							AutoLaunchSound(chosenPageIndex);
							Messenger.Broadcast<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], false);
						})
					);
				}
				else {
					// Every other case mirrors the one above: the strip runs top to bottom, the
					// old page exits at the bottom and the new page enters from the top.
					_dividers[1].transform.position = new Vector3(_dividers[1].transform.position.x, _centerTarget.y + _pageHalfSize.y + _stripSize.x / 2, _dividers[1].transform.position.z);
					HOTween.To(
						_dividers[1].transform, 
						_wocSettings.changingPageTime, 
						new TweenParms().Prop("position", new Vector3(_dividers[1].transform.position.x, _centerTarget.y - _pageHalfSize.y - _stripSize.x / 2, _dividers[1].transform.position.z))
						.Ease(_easeType)
					);
					HOTween.To(
						_pagesComponents[prevObj].c_transform, 
						_wocSettings.changingPageTime, 
						new TweenParms().Prop("position", _bottomTarget)
						.Ease(_easeType)
					);
					_pagesComponents[_activePageObj].c_transform.position = _topTarget;
					HOTween.To(
						_pagesComponents[_activePageObj].c_transform, 
						_wocSettings.changingPageTime, 
						new TweenParms().Prop("position", _centerTarget)
						.Ease(_easeType)
						.OnComplete(() => {
							AutoLaunchSound(chosenPageIndex);
							Messenger.Broadcast<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], false);
						})
					);
				}
			}
			
			// The swipe flag is consumed here so the next tap-driven change isn't treated as a
			// swipe.
			_isSwipe = false;
			_activePageIndex = chosenPageIndex;
		}
		else {
			if (newIllustration != null) {
				_pagesComponents[_activePageObj].c_renderer.material.mainTexture = newIllustration;
			}
			
			// The entry waits 40% of the scene-change time, minus what loading already took, and
			// never less than zero. Example: changingSceneTime 1 with a load of 0.15 s gives a lag
			// of 0.25; a 0.5 s load gives 0.
			float lag = _wocSettings.changingSceneTime * 0.4f - _loadingTime;
			if (lag < 0.0f) lag = 0.0f;
			if (CamerasManager.DeviceType == DeviceInterfaceType.BigDevice) {
				//Pushing a page under a strip
				if (chosenPageIndex <= 5) { //left part
					_pagesComponents[_activePageObj].c_transform.position = new Vector3(CamerasManager.main.ScreenRectInUnits.xMin - 1.2f * _pageHalfSize.x - _stripSize.x / 2, _leftTarget.y, _leftTarget.z);
				}
				else { //right part
					_pagesComponents[_activePageObj].c_transform.position = new Vector3(CamerasManager.main.ScreenRectInUnits.xMax + 1.2f * _pageHalfSize.x + _stripSize.x / 2, _rightTarget.y, _rightTarget.z);
				}
				//Pushing strips
				_dividers[0].transform.position = new Vector3(_pagesComponents[_activePageObj].c_transform.position.x - _pageHalfSize.x, _dividers[0].transform.position.y, _dividers[0].transform.position.z);
				_dividers[1].transform.position = new Vector3(_pagesComponents[_activePageObj].c_transform.position.x + _pageHalfSize.x, _dividers[1].transform.position.y, _dividers[1].transform.position.z);
				HOTween.To(_dividers[0].transform, _wocSettings.changingSceneTime * 0.6f, new TweenParms()
					.Prop("position", new Vector3(_centerTarget.x - _pageHalfSize.x, _dividers[0].transform.position.y, _dividers[0].transform.position.z))
					.Ease(_easeType)
					.Delay(lag)
				);
				HOTween.To(_dividers[1].transform, _wocSettings.changingSceneTime * 0.6f, new TweenParms()
					.Prop("position", new Vector3(_centerTarget.x + _pageHalfSize.x, _dividers[1].transform.position.y, _dividers[1].transform.position.z))
					.Ease(_easeType)
					.Delay(lag)
				);
			}
			else if (CamerasManager.DeviceType == DeviceInterfaceType.SmallDevice) {
				// Bar position 1 to 5 decides whether the page rises from below or drops from
				// above.
				int barIndex = ((chosenPageIndex % 5) == 0) ? 5 : (chosenPageIndex % 5);
				if (barIndex < 3) { // Лист расположен сверху
					_pagesComponents[_activePageObj].c_transform.position = new Vector3(_bottomTarget.x, CamerasManager.main.ScreenRectInUnits.yMin - 1.2f * _pageHalfSize.y, _bottomTarget.z);
				}
				else { //Лист расположен снизу
					_pagesComponents[_activePageObj].c_transform.position = new Vector3(_topTarget.x, CamerasManager.main.ScreenRectInUnits.yMax + 1.2f * _pageHalfSize.y, _topTarget.z);
				}
			}
			
			// Every entry ends with this tween to the centre, delayed by lag. On completion it
			// asks for unused assets to be unloaded, and the rest of the setup runs in that
			// request's callback.
			HOTween.To(_pagesComponents[_activePageObj].c_transform, _wocSettings.changingSceneTime * 0.6f, new TweenParms()
			    .Prop("position", _centerTarget)
				.Ease(_easeType)
				.OnComplete(() => {
					Messenger.Broadcast<System.Action>(EnumLibrary.Notifications[EnumLibrary.NotificationType.UnloadUnusedAssets], delegate {
						// On first entry only, the swipe area is measured in world units (screen
						// rect minus the bottom bar) and then converted to screen pixels.
						if (_setRecognizers) {
							Vector2 regSize = new Vector2(CamerasManager.main.ScreenRectInUnits.width, CamerasManager.main.ScreenRectInUnits.height);
							Vector3 regBottomLeft = new Vector3(CamerasManager.main.ScreenRectInUnits.xMin, CamerasManager.main.ScreenRectInUnits.yMin, 0.0f);
							
							if (CamerasManager.DeviceType == DeviceInterfaceType.BigDevice) { //CHECK AS REFERENCE POINT
								GameObject referencePoint = GameObject.Find("bottom_bar");
								if (referencePoint != null) {
									// On a big device the area starts at the top of the bottom_bar
									// renderer, so swipes on the bar are not recognised.
									regBottomLeft.y = referencePoint.GetComponent<Renderer>().bounds.max.y;
									regSize.y = CamerasManager.main.ScreenRectInUnits.yMax - referencePoint.GetComponent<Renderer>().bounds.max.y;
								}
							}
							else {
								// On small devices the bar is along one side, so its size comes
								// off the width, matching how Start uses bottomBarHeight as a
								// width.
								regSize.x -= AppState.bottomBarHeight;
							}
							
							regBottomLeft = Camera.main.WorldToScreenPoint(regBottomLeft); //Screen.height = 0.0 -> "кнопка старт"
							regSize *= CamerasManager.main.WorldToScreenMultiplier;
							
							_swipeRecognizer.boundaryFrame = new TKRect(regBottomLeft.x, regBottomLeft.y, regSize.x, regSize.y);
							_setRecognizers = false;
						}
						// Set only after the entry finishes, so swipes, taps and animated volume
						// changes are ignored while the page is still arriving.
						_isActive = true;
						AutoLaunchSound(chosenPageIndex);
						Messenger.Broadcast<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], false);
						LA_UIEventProxyState.noStamp = true;
						// stampAndLockEvent is broadcast only if a listener is registered for it.
						if (Messenger.eventTable.ContainsKey(LA_UIEventProxyState.stampAndLockEvent)) {
							Messenger.Broadcast<bool>(LA_UIEventProxyState.stampAndLockEvent, false);
						}
					});
				}).Delay(lag)
			);
			
			_activePageIndex = chosenPageIndex;
		}
	}
	
	/// <summary>
	/// Polls the async load once per frame. If it returns no asset, a synchronous Resources.Load is
	/// tried. If that also fails, newIllustration stays null and the page keeps whatever texture it
	/// had, because ChangingPageEffect only assigns non-null textures. The elapsed time feeds the
	/// entry lag.
	/// </summary>
	IEnumerator AsyncImageLoad(int chosenPageIndex) {
		string path = _wocSettings.uriContent + PacksManager.NamesDictionary[_activePackName].name + _wocSettings.uriPages + chosenPageIndex;
		float startTime = Time.time;
		ResourceRequest asyncLoader = Resources.LoadAsync(path);
		while (!asyncLoader.isDone) {
			yield return null;
		}
		
		Texture newIllustration = null;
		if (asyncLoader.asset == null) { //load + unloadAssets complete the loading animation
			newIllustration = Resources.Load(path) as Texture;
			if (newIllustration == null) {
				if (Debug.isDebugBuild) {
					Debug.LogWarning("Can not find texture by path: " + path);
				}
			}
		}
		else {
			newIllustration = asyncLoader.asset as Texture;
		}
		
		_loadingTime = Time.time - startTime;
		
		ChangingPageEffect(chosenPageIndex, newIllustration);
	}
	
	/// <summary>
	/// ChangePage handler. It locks input first so no further swipe or tap can start a second
	/// change. Clips are registered before the animation's completion callback tries to play them.
	/// The object is activated because Unity only runs coroutines on an active GameObject.
	/// </summary>
	private void LoadPageContent(int chosenPageIndex) { //Implementing a load button click response
		Messenger.Broadcast<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], true);
		CreateAudioItems(chosenPageIndex);
		
		//Launching a load process
		gameObject.SetActive(true);
		// The click sound plays only for changes between pages, not on the first entry.
		if (_isActive) MgAudioHelper.Click();
		
		string path = _wocSettings.uriContent + PacksManager.NamesDictionary[_activePackName].name + _wocSettings.uriPages + chosenPageIndex;
		StartCoroutine(AsyncImageLoad(chosenPageIndex));
	}
	
	
	private bool _onMouseUpLock;
	
	/// <summary>
	/// Receives every LockMessage broadcast, including this class's own lock in LoadPageContent and
	/// unlock after each animation.
	/// </summary>
	private void OnLockMessage(bool isLocking) {
		_onMouseUpLock = isLocking;
	}
	
	private TKSwipeRecognizer _swipeRecognizer;
	
	/// <summary>
	/// Set by the swipe handlers. ChangingPageEffect reads it to pick the slide direction and then
	/// clears it; OnMouseUpAsButtonMT ignores taps while it is set.
	/// </summary>
	private bool _isSwipe;
	private bool _isActive;
	
	/// <summary>
	/// True during the two-frame wait after a tap, so a second tap or a swipe in that window is
	/// ignored.
	/// </summary>
	private bool _waitingForLockMessage;
	
	private void OnActivateNewPack(PacksManager.NamesEnum chosenPackName, TouchManager.TouchType touchType) {
		_activePackName = chosenPackName;
	}
	
	/// <summary>
	/// None is ignored. WithoutDelay sets the volume at once. InASpecificTime tweens the category's
	/// Volume property over changingSettingTime, but only while a page is shown (and, for the
	/// voice, only when voices are allowed); otherwise it also sets the volume at once.
	/// </summary>
	private void OnChangeSetting(EnumLibrary.SettingsEnum setting, float volume, EnumLibrary.ChangingSettingMode mode) {
		switch (setting) {
		case EnumLibrary.SettingsEnum.None:
			return;
		case EnumLibrary.SettingsEnum.CarSounds:
			if (mode == EnumLibrary.ChangingSettingMode.WithoutDelay) {
				CarSoundsCategory.Volume = volume;
			}
			else if (mode == EnumLibrary.ChangingSettingMode.InASpecificTime) {
				if (_isActive) {
					HOTween.To(
						CarSoundsCategory, 
						_wocSettings.changingSettingTime, 
						new TweenParms()
						.Prop("Volume", volume));
				}
				else {
					CarSoundsCategory.Volume = volume;
				}
			}
			break;
		case EnumLibrary.SettingsEnum.Voice:
			if (mode == EnumLibrary.ChangingSettingMode.WithoutDelay) {
				VoiceCategory.Volume = volume;
			}
			else if (mode == EnumLibrary.ChangingSettingMode.InASpecificTime) {
				if (_isActive && !_voiceLock) {
					HOTween.To(
						VoiceCategory, 
						_wocSettings.changingSettingTime, 
						new TweenParms()
						.Prop("Volume", volume));
				}
				else {
					VoiceCategory.Volume = volume;
				}
			}
			break;
		}
	}
	
	private void OnLangUI(MageAppUILang newLang) {
		// The argument is not used; the lock is read from AppState's current language.
		_voiceLock = AppState.Instance.CurrentLang != MageAppUILang.ru;
		if (_isActive && _voiceLock) {
			// A voice already playing is faded out over 0.2 s when the language switches away from
			// ru.
			StopVoice(_activePageIndex, 0.2f);
		}
	}
	
	/// <summary>
	/// Handles only the Main screen: sounds fade, the page and its strips leave the screen, and
	/// _isActive is cleared so the next ChangePage runs the first-entry path.
	/// </summary>
	private void GoHome(EnumLibrary.ScreenType scrType) {
		switch (scrType) {
		case EnumLibrary.ScreenType.Main:
			StopAllSounds(_activePageIndex, _wocSettings.changingSceneTime * 0.7f);
			
			Vector3 offscreenTarget = _centerTarget;
			
			if (CamerasManager.DeviceType == DeviceInterfaceType.BigDevice) {
				// Pages 1 to 5 leave to the left and the rest to the right, beyond the edge by 1.2
				// half-widths plus a full strip.
				if (_activePageIndex <= 5) { //goes to left
					offscreenTarget = new Vector3(CamerasManager.main.ScreenRectInUnits.xMin - 1.2f * _pageHalfSize.x, _leftTarget.y, _leftTarget.z);
					offscreenTarget.x -= _stripSize.x;
				}
				else { //goes to right
					offscreenTarget = new Vector3(CamerasManager.main.ScreenRectInUnits.xMax + 1.2f * _pageHalfSize.x, _rightTarget.y, _rightTarget.z);
					offscreenTarget.x += _stripSize.x;
				}
				// The strips keep framing the page as it leaves, ending at its offscreen edges.
				HOTween.To(_dividers[0].transform, _wocSettings.changingSceneTime * 0.6f, new TweenParms()
					.Prop("position", new Vector3(offscreenTarget.x - _pageHalfSize.x, _dividers[0].transform.position.y, _dividers[0].transform.position.z))
					.Ease(_easeType)
					.Delay(_wocSettings.changingSceneTime * 0.1f) //wait unload last animation
				);
				HOTween.To(_dividers[1].transform, _wocSettings.changingSceneTime * 0.6f, new TweenParms()
					.Prop("position", new Vector3(offscreenTarget.x + _pageHalfSize.x, _dividers[1].transform.position.y, _dividers[1].transform.position.z))
					.Ease(_easeType)
					.Delay(_wocSettings.changingSceneTime * 0.1f) //wait unload last animation
				);
			}
			else if (CamerasManager.DeviceType == DeviceInterfaceType.SmallDevice) {
				int barIndex = ((_activePageIndex % 5) == 0) ? 5 : (_activePageIndex % 5);
				if (barIndex < 3) { //Лист располагается сверху
					offscreenTarget = new Vector3(_bottomTarget.x, CamerasManager.main.ScreenRectInUnits.yMin - 1.2f * _pageHalfSize.y, _bottomTarget.z);
				}
				else { //Лист располагается снизу
					offscreenTarget = new Vector3(_topTarget.x, CamerasManager.main.ScreenRectInUnits.yMax + 1.2f * _pageHalfSize.y, _topTarget.z);
				}
				// On small devices the vertical strip is parked off the left edge straight away
				// instead of animated.
				_dividers[0].transform.position = new Vector3(CamerasManager.main.ScreenRectInUnits.xMin - 2 * _stripSize.x, _dividers[0].transform.position.y, _dividers[0].transform.position.z);
			}
			
			// This is the spare page object. It is parked off the left edge so it is out of sight
			// when the next first entry starts.
			int prevObj = _activePageObj == 0 ? 1 : 0;
			
			//Before animation - let's push next cached page at a particular place
			_pagesComponents[prevObj].c_transform.position = new Vector3(CamerasManager.main.ScreenRectInUnits.xMin - 1.2f * _pageHalfSize.x, _leftTarget.y, _leftTarget.z);
			
			HOTween.To(_pagesComponents[_activePageObj].c_transform, _wocSettings.changingSceneTime * 0.6f, new TweenParms()
				.Prop("position", offscreenTarget)
				.Ease(_easeType)
				.Delay(_wocSettings.changingSceneTime * 0.1f) //wait unload last animation
			);
			
			// Cleared at once, before the exit tween finishes, so gestures stop working
			// immediately.
			_isActive = false;
			
			break;
		default:
			break;
		}
		
	}
	
	
	private Vector3 _fixedPosition;
	private Vector3[] _fixedDividersPosition;
	
	/// <summary>
	/// Passing true saves the page and strip positions and hides the spare page. It removes the
	/// strips (slid 50 units past the puzzle camera's rect on big devices, deactivated on small
	/// ones), moves the page to the screen centre, and halfway through requests an asset unload
	/// that ends in PreparationEnded with the page object. Passing false reverses this from the
	/// saved positions and restores the spare page and the small-device strips when the page is
	/// back. The false call must follow a true call, because only the true branch fills
	/// _fixedDividersPosition.
	/// </summary>
	private void StartPuzzling(bool isStarting) {
		if (isStarting) {
			StopAllSounds(_activePageIndex, _wocSettings.preparingForPuzzlingTime);
			
			_fixedPosition = _pagesComponents[_activePageObj].c_transform.position;
			_pagesComponents[_activePageObj == 0 ? 1 : 0].c_gameObject.SetActive(false);
			//Dividers process
			if (CamerasManager.DeviceType == DeviceInterfaceType.BigDevice) {
				_fixedDividersPosition = new Vector3[2];
				_fixedDividersPosition[0] = _dividers[0].transform.position;
				_fixedDividersPosition[1] = _dividers[1].transform.position;
				HOTween.To(_dividers[0].transform, _wocSettings.preparingForPuzzlingTime * 0.2f, new TweenParms()
					.Prop("position", new Vector3(PuzzleStarter.puzzleCam.ScreenRect.xMin - 50, _dividers[0].transform.position.y, _dividers[0].transform.position.z))
					.Delay(_wocSettings.preparingForPuzzlingTime * 0.4f)
				);
				HOTween.To(_dividers[1].transform, _wocSettings.preparingForPuzzlingTime * 0.2f, new TweenParms()
					.Prop("position", new Vector3(PuzzleStarter.puzzleCam.ScreenRect.xMax + 50, _dividers[1].transform.position.y, _dividers[1].transform.position.z))
					.Delay(_wocSettings.preparingForPuzzlingTime * 0.4f)
				);
			}
			else {
				_dividers[0].SetActive(false);
				_dividers[1].SetActive(false);
			}
			//perform animation
			HOTween.To(_pagesComponents[_activePageObj].c_transform, _wocSettings.preparingForPuzzlingTime * 0.6f, new TweenParms()
				.Prop("position", new Vector3(CamerasManager.main.ScreenRectInUnits.center.x, CamerasManager.main.ScreenRectInUnits.center.y, _pagesComponents[_activePageObj].c_transform.position.z))
				.Delay(_wocSettings.preparingForPuzzlingTime * 0.4f)
			);
			
			// PreparationEnded is sent only after the unload request reports back, halfway through
			// the preparation time.
			StartCoroutine(CoroutineHandler.WaitForAPeriodOfTime(_wocSettings.preparingForPuzzlingTime * 0.5f, delegate {
				Messenger.Broadcast<System.Action>(EnumLibrary.Notifications[EnumLibrary.NotificationType.UnloadUnusedAssets], delegate {
					Messenger.Broadcast<GameObject>(EnumLibrary.Notifications[EnumLibrary.NotificationType.PreparationEnded], _pagesComponents[_activePageObj].c_gameObject);
				});
			}));
		}
		else {
			//Dividers process
			if (CamerasManager.DeviceType == DeviceInterfaceType.BigDevice) {
				HOTween.To(_dividers[0].transform, _wocSettings.preparingForPuzzlingTime * 0.2f, new TweenParms()
					.Prop("position", _fixedDividersPosition[0])
					.Delay(_wocSettings.preparingForPuzzlingTime * 0.4f)
				);
				HOTween.To(_dividers[1].transform, _wocSettings.preparingForPuzzlingTime * 0.2f, new TweenParms()
					.Prop("position", _fixedDividersPosition[1])
					.Delay(_wocSettings.preparingForPuzzlingTime * 0.4f)
				);
			}
			//perform animation
			HOTween.To(_pagesComponents[_activePageObj].c_transform, _wocSettings.preparingForPuzzlingTime * 0.6f, new TweenParms()
				.Prop("position", _fixedPosition)
				.OnComplete(() => {
					_pagesComponents[_activePageObj == 0 ? 1 : 0].c_gameObject.SetActive(true);
					if (CamerasManager.DeviceType == DeviceInterfaceType.SmallDevice) {
						_dividers[0].SetActive(true);
						_dividers[1].SetActive(true);
					}
				})
			);
		}
	}
	
	
	/// <summary>
	/// If either page child is missing, it logs and returns before any listener is registered, so
	/// the controller never responds to notifications.
	/// </summary>
	private void Awake() {
		_wocSettings = AppSettings.Instance.thisApp;
		_activePackName = PacksManager.defaultPack;
		_parentTransform = transform;
		
		_pagesComponents = new CachedGOComponents[2];
		Transform tmp = _parentTransform.Find("page1");
		if (tmp == null) {
			LogMessage.Generate(LogMessageType.Error, "No 'page1' gameobject has been found!", GetType().Name, gameObject.name);
			return;
		}
		_pagesComponents[0] = new CachedGOComponents(tmp);
		tmp = _parentTransform.Find("page2");
		if (tmp == null) {
			LogMessage.Generate(LogMessageType.Error, "No 'page2' gameobject has been found!", GetType().Name, gameObject.name);
			return;
		}
		_pagesComponents[1] = new CachedGOComponents(tmp);
		tmp = null;
		
		
		// Any page material not already using that shader is switched to
		// ShadersKeeper.AlphaShader.
		foreach (CachedGOComponents item in _pagesComponents) {
			if (item.c_material.shader.name != "Unlit/AlphaSelfIllumWithFade") {
				item.c_material.shader = ShadersKeeper.AlphaShader;
			}
		}
		
		_pageHalfSize = TextureLoader.TextureSizeInUnits(_pagesComponents[1].c_renderer);
		AppState.pageSize = _pageHalfSize;
		if (CamerasManager.DeviceType == DeviceInterfaceType.BigDevice) {
			// On a big device the page fills the screen height except for the bottom bar, so the
			// bar's height is whatever is left over.
			AppState.bottomBarHeight = CamerasManager.basic.ScreenRectInUnits.height - _pageHalfSize.y;
		}
		
		Messenger.AddListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], OnLockMessage);
		Messenger.AddListener<PacksManager.NamesEnum, TouchManager.TouchType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ActivateNewPack], OnActivateNewPack);
		Messenger.AddListener<MageAppUILang>(AppState.EventTypes.langUI, OnLangUI);
		
		Messenger.AddListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming], StartPuzzling);
		Messenger.AddListener<int>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangePage], LoadPageContent);
		Messenger.AddListener<EnumLibrary.ScreenType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen], GoHome);
		
		Messenger.AddListener<EnumLibrary.SettingsEnum, float, EnumLibrary.ChangingSettingMode>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangeSetting], OnChangeSetting);
		// Sets _voiceLock for the starting language before any page is loaded.
		OnLangUI(AppState.Instance.CurrentLang);
	}
	
	/// <summary>
	/// Positions and scales the page holder for the current screen, finishes the half-size, builds
	/// the strips and slot targets, and attaches the swipe recognizer. It depends on
	/// AppState.pageSize and bottomBarHeight having been set in Awake.
	/// </summary>
	private void Start() {
		//Trasformation for different resolutions
		Vector3 newPos = _parentTransform.position;
		
		if (CamerasManager.DeviceType == DeviceInterfaceType.BigDevice) {
			// Despite its name, this is the space above the bottom bar; the holder is centred
			// vertically inside it.
			float bottomMenuHeight = CamerasManager.main.ScreenRectInUnits.height - AppState.bottomBarHeight;
			newPos.y = CamerasManager.main.ScreenRectInUnits.yMax - bottomMenuHeight / 2;
			
			if (AppState.unnormalDevice) { //Not usable for now!
				GameObject referencePoint = GameObject.Find("bottom_bar");
				Vector3 newScale = _parentTransform.localScale;
				float heightMultiplier = (CamerasManager.main.ScreenRectInUnits.height - TextureLoader.TextureHeightInUnits(referencePoint)) / _pageHalfSize.y;
				float widthMultiplier = CamerasManager.main.ScreenRectInUnits.width / _pageHalfSize.x;
				newScale.x = newScale.y = Mathf.Max(heightMultiplier, widthMultiplier);
				_parentTransform.localScale = newScale;
				AppState.pageSize = TextureLoader.TextureSizeInUnits(_pagesComponents[1].c_renderer);
				newPos.y = CamerasManager.main.ScreenRectInUnits.yMax - AppState.pageSize.y / 2;
			}
			else {
				// The page height is set to the space above the bar, and bottomBarHeight below is
				// then recomputed from it.
				AppState.pageSize = new Vector2(AppState.pageSize.x, bottomMenuHeight);
			}
			AppState.bottomBarHeight = CamerasManager.main.ScreenRectInUnits.height - AppState.pageSize.y;
		}
		else if (CamerasManager.DeviceType == DeviceInterfaceType.SmallDevice) {
			// The bar is on the side here, so the page is centred in the remaining width. Scaling
			// by the larger ratio makes the page cover the area both ways. Example: an 8x6 area
			// with a 4x4 page scales by max(2, 1.5) = 2.
			float bottomMenuWidth = CamerasManager.main.ScreenRectInUnits.width - AppState.bottomBarHeight;
			newPos.x = CamerasManager.main.ScreenRectInUnits.xMin + bottomMenuWidth / 2;
			newPos.y = CamerasManager.main.VerticalShift;
			Vector3 newScale = _parentTransform.localScale;
			newScale.x = newScale.y = Mathf.Max(bottomMenuWidth / AppState.pageSize.x, CamerasManager.main.ScreenRectInUnits.height / AppState.pageSize.y);
			_parentTransform.localScale = newScale;
			AppState.pageSize = new Vector2(_pageHalfSize.x * _parentTransform.localScale.x, _pageHalfSize.y * _parentTransform.localScale.y);
		}
		
		_parentTransform.position = newPos;
		// Only from this point on is _pageHalfSize a true half-size in world units.
		_pageHalfSize.x = _pageHalfSize.x * _parentTransform.localScale.x / 2;
		_pageHalfSize.y = _pageHalfSize.y * _parentTransform.localScale.y / 2;
		
		Transform dividerTransform = _parentTransform.Find("divider");
		if (dividerTransform == null) {
			LogMessage.Generate(LogMessageType.Error, "No 'divider' gameobject has been found!", GetType().Name, gameObject.name);
			return;
		}
		_stripSize = TextureLoader.TextureSizeInUnits(dividerTransform.gameObject);
		// The template is hidden while it is positioned and cloned. Both strips are reactivated
		// further down.
		dividerTransform.gameObject.SetActive(false);
		
		_centerTarget = _parentTransform.TransformPoint(Vector3.zero);
		// The vertical slots sit one page height plus one strip thickness away, leaving room for
		// the horizontal strip between pages.
		_topTarget = new Vector3(_centerTarget.x, _centerTarget.y + 2 * _pageHalfSize.y + _stripSize.x, _centerTarget.z);
		_bottomTarget = new Vector3(_centerTarget.x, _centerTarget.y - 2 * _pageHalfSize.y - _stripSize.x, _centerTarget.z);
		_leftTarget = new Vector3(_centerTarget.x - 2 * _pageHalfSize.x, _centerTarget.y, _centerTarget.z);
		_rightTarget = new Vector3(_centerTarget.x + 2 * _pageHalfSize.x, _centerTarget.y, _centerTarget.z);
		// On small devices the side slots also leave a strip's gap for the vertical divider.
		if (CamerasManager.DeviceType == DeviceInterfaceType.SmallDevice) {
			_leftTarget.x -= _stripSize.x;
			_rightTarget.x += _stripSize.x;
		}
		
		//Pushing a page under a strip
		_pagesComponents[0].c_transform.position = new Vector3(CamerasManager.main.ScreenRectInUnits.xMin - 1.2f * _pageHalfSize.x, _leftTarget.y, _leftTarget.z);
		_pagesComponents[1].c_transform.position = _pagesComponents[0].c_transform.position;
		
		_dividers = new GameObject[2];
		_dividers[0] = dividerTransform.gameObject;
		// The y scale stretches the strip to the page height. Example: a page 4 units tall with a
		// strip 1 unit tall gives a scale of 4.
		_dividers[0].transform.localScale = new Vector3(1, _pageHalfSize.y * 2 / _stripSize.y, _dividers[0].transform.localScale.z);
		_dividers[0].transform.position = new Vector3(CamerasManager.main.ScreenRectInUnits.xMin - 2 * _stripSize.x, _dividers[0].transform.position.y, _dividers[0].transform.position.z);
		_dividers[1] = (GameObject)GameObject.Instantiate(dividerTransform.gameObject);
		_dividers[1].transform.parent = _parentTransform;
		if (CamerasManager.DeviceType == DeviceInterfaceType.BigDevice) {
			_dividers[1].transform.localScale = _dividers[0].transform.localScale;
			_dividers[1].transform.position = _dividers[0].transform.position;
		}
		else if (CamerasManager.DeviceType == DeviceInterfaceType.SmallDevice) {
			// Rotated a quarter turn and stretched to the screen width, this copy becomes the
			// horizontal divider, parked below the screen.
			_dividers[1].transform.Rotate(new Vector3(0, 0, 90));
			_dividers[1].transform.localScale = new Vector3(1, CamerasManager.main.ScreenRectInUnits.width / _stripSize.x, _dividers[1].transform.localScale.z);
			_dividers[1].transform.position = new Vector3(_centerTarget.x, CamerasManager.main.ScreenRectInUnits.yMin - 2 * _stripSize.y, _dividers[1].transform.position.z);
		}
		_dividers[0].SetActive(true);
		_dividers[1].SetActive(true);
		
		//Swipe recognition on a page
		if (CamerasManager.DeviceType == DeviceInterfaceType.BigDevice) {
			// Only horizontal swipes are recognised. Left goes to the next page and right to the
			// previous one, wrapping between 1 and pagesInPack.
			_swipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.Horizontal);
			_swipeRecognizer.gestureRecognizedEvent += delegate(TKSwipeRecognizer r) {
				if (_onMouseUpLock == true || _isActive == false || _waitingForLockMessage) return;
				
				switch (_swipeRecognizer.completedSwipeDirection) {
				case TKSwipeDirection.Left:
					if (_activePageIndex < _wocSettings.pagesInPack) {
						Messenger.Broadcast<int>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangePage], _activePageIndex + 1);
					}
					else {
						Messenger.Broadcast<int>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangePage], 1);
					}
					_isSwipe = true;
					break;
				case TKSwipeDirection.Right:
					if (_activePageIndex > 1) {
						Messenger.Broadcast<int>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangePage], _activePageIndex - 1);
					}
					else {
						Messenger.Broadcast<int>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangePage], _wocSettings.pagesInPack);
					}
					_isSwipe = true;
					break;
				}
			};
		}
		else if (CamerasManager.DeviceType == DeviceInterfaceType.SmallDevice) {
			// All four directions are recognised on a two-half layout of pagesInPack/2 bars. With
			// 10 pages, a left swipe from a column-1 page 3 goes to 8, and from a column-2 page 8
			// goes to 8 - 5 - 1 = 2, with 0 replaced by 5. A right swipe goes back 5 from column
			// 2, or from column 1 goes forward 6, wrapping past 10 to 6.
			_swipeRecognizer = new TKSwipeRecognizer();
			_swipeRecognizer.gestureRecognizedEvent += delegate(TKSwipeRecognizer r) {
				if (_onMouseUpLock == true || _isActive == false || _waitingForLockMessage) return;
				_isSwipe = true;
				switch (_swipeRecognizer.completedSwipeDirection) {
				case TKSwipeDirection.Left:
					if (MarkerManager.PreviewsInfo[_activePageIndex].column == 1) {
						Messenger.Broadcast<int>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangePage], _activePageIndex + _wocSettings.pagesInPack / 2);
					}
					else {
						Messenger.Broadcast<int>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangePage], _activePageIndex - _wocSettings.pagesInPack / 2 - 1 != 0 ? _activePageIndex - _wocSettings.pagesInPack / 2 - 1 : _wocSettings.pagesInPack / 2);
					}
					break;
				case TKSwipeDirection.Right:
					if (MarkerManager.PreviewsInfo[_activePageIndex].column == 2) {
						Messenger.Broadcast<int>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangePage], _activePageIndex - _wocSettings.pagesInPack / 2);
					}
					else {
						Messenger.Broadcast<int>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangePage], _activePageIndex + _wocSettings.pagesInPack / 2 + 1 <= _wocSettings.pagesInPack ? _activePageIndex + _wocSettings.pagesInPack / 2 + 1 : _wocSettings.pagesInPack / 2 + 1);
					}
					break;
				// Up moves to the previous bar in the same half. From the first bar, the second
				// half goes to page - 1 (the last bar of the first half) and the first half goes
				// to page 10.
				case TKSwipeDirection.Up:
					int barIndexA = ((_activePageIndex % (_wocSettings.pagesInPack / 2)) == 0) ? _wocSettings.pagesInPack / 2 : (_activePageIndex % (_wocSettings.pagesInPack / 2));
					if (barIndexA > 1) {
						Messenger.Broadcast<int>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangePage], _activePageIndex - 1);
					}
					else {
						int dividerIndex = _activePageIndex <= _wocSettings.pagesInPack / 2 ? 0 : 1;
						Messenger.Broadcast<int>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangePage], dividerIndex == 1 ? _activePageIndex - 1 : 10);
					}
					break;
				// Down moves to the next bar. From the last bar, the first half continues to page
				// + 1 (the second half's first bar) and the second half wraps to page 1.
				case TKSwipeDirection.Down:
					int barIndexB = ((_activePageIndex % (_wocSettings.pagesInPack / 2)) == 0) ? _wocSettings.pagesInPack / 2 : (_activePageIndex % (_wocSettings.pagesInPack / 2));
					if (barIndexB < _wocSettings.pagesInPack / 2) {
						Messenger.Broadcast<int>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangePage], _activePageIndex + 1);
					}
					else {
						int dividerIndex = _activePageIndex <= _wocSettings.pagesInPack / 2 ? 0 : 1;
						Messenger.Broadcast<int>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangePage], dividerIndex == 0 ? _activePageIndex + 1 : 1);
					}
					break;
				}
			};
		}
		TouchKit.addGestureRecognizer(_swipeRecognizer);
		
		// Restores the saved volumes, using the setting enum's name as the PlayerPrefs key and
		// AppState's defaults when nothing was saved.
		CarSoundsCategory.Volume = PlayerPrefs.GetFloat(System.Enum.GetName(typeof(EnumLibrary.SettingsEnum), EnumLibrary.SettingsEnum.CarSounds), AppState.SettingsDefaultValues[EnumLibrary.SettingsEnum.CarSounds]);
		VoiceCategory.Volume = PlayerPrefs.GetFloat(System.Enum.GetName(typeof(EnumLibrary.SettingsEnum), EnumLibrary.SettingsEnum.Voice), AppState.SettingsDefaultValues[EnumLibrary.SettingsEnum.Voice]);
	}
	
	/// <summary>
	/// Tap on the page. The reaction is deferred two frames so that a LockMessage sent in the same
	/// moment, for example by a button under the finger, can arrive and cancel it.
	/// </summary>
	void OnMouseUpAsButtonMT() {
		if (_onMouseUpLock == true || _isActive == false || _waitingForLockMessage || _isSwipe) return;
		_waitingForLockMessage = true;
		StartCoroutine(CoroutineHandler.WaitForANumberOfFrames(2, DelayedOnMouseUpReaction));
	}
	
	/// <summary>
	/// The lock and active state are checked again after the wait, and only then does the car sound
	/// play.
	/// </summary>
	private void DelayedOnMouseUpReaction() {
		_waitingForLockMessage = false;
		if (_onMouseUpLock == true || _isActive == false) return;
		
		PlayCarSound(_activePageIndex);
	}
	
	/// <summary>
	/// Unregisters the swipe recognizer and every listener added in Awake.
	/// </summary>
	void OnDestroy() {
		if (_swipeRecognizer != null) {
			TouchKit.removeGestureRecognizer(_swipeRecognizer);
			_swipeRecognizer = null;
		}
		//Without checking the event check there will be an exception in the case the game will be stopped without printing the book
		if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangePage])) {
			Messenger.RemoveListener<int>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangePage], LoadPageContent);
		}
		if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage])) {
			Messenger.RemoveListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.LockMessage], OnLockMessage);
		}
		if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen])) {
			Messenger.RemoveListener<EnumLibrary.ScreenType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ShowNextScreen], GoHome);
		}
		if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming])) {
			Messenger.RemoveListener<bool>(EnumLibrary.Notifications[EnumLibrary.NotificationType.PrepareForPuzzleGaming], StartPuzzling);
		}
		if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangeSetting])) {
			Messenger.RemoveListener<EnumLibrary.SettingsEnum, float, EnumLibrary.ChangingSettingMode>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ChangeSetting], OnChangeSetting);
		}
		if (Messenger.eventTable.ContainsKey(EnumLibrary.Notifications[EnumLibrary.NotificationType.ActivateNewPack])) {
			Messenger.RemoveListener<PacksManager.NamesEnum, TouchManager.TouchType>(EnumLibrary.Notifications[EnumLibrary.NotificationType.ActivateNewPack], OnActivateNewPack);
		}
		if (Messenger.eventTable.ContainsKey(AppState.EventTypes.langUI)) {
			Messenger.RemoveListener<MageAppUILang>(AppState.EventTypes.langUI, OnLangUI);
		}
	}
}
