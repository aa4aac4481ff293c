/*
 * Computes the puzzle play area's half sizes, screen rectangle and pixel scale from the main
 * camera and the device aspect. The first property read runs Calculate, and the values are never
 * recomputed afterwards. The base half-height is 680 with a 16:9 width of about 1208.9; 4:3
 * devices use 768 × 1024, and 3:2 devices use 680 × 1020.
 */
using UnityEngine;

// in order not to generate garbage time after time (did not this time)
public class PuzzleCamera
{
	private float _halfHeight;
	private float _halfWidth;
	private float _verticalShift;
	private ScreenRect _screenRect;
	private float _worldToScreenMultiplier;

	private bool _calculated = false;
	
	#region Properties

	public float HalfHeight
	{ get {
		if (!_calculated)
			Calculate();
		return _halfHeight;
	}}

	public float HalfWidth
	{ get {
		if (!_calculated)
			Calculate();
		return _halfWidth;
	}}

	public float VerticalShift
	{ get {
		if (!_calculated)
			Calculate();
		return _verticalShift;
	}}

	public ScreenRect ScreenRect
	{ get {
		if (!_calculated)
			Calculate();
		return _screenRect;
	}}

	public float WorldToScreenMultiplier
	{ get {
		if (!_calculated)
			Calculate();
		return _worldToScreenMultiplier;
	}}

	#endregion
	
	//heights and widths
	private void Calculate()
	{
		var baseHeight = 680f;
		var baseWidth = baseHeight * 16f / 9f;
		
		// Puzzle common height & width
		if (CamerasManager.DeviceAspect == DeviceAspectRatio.FourToThree)
		{
			baseHeight = 768f;
			baseWidth = baseHeight * 4f / 3f;
		}
		else if (CamerasManager.DeviceAspect == DeviceAspectRatio.ThreeToTwo)
		{
			baseHeight = 680f;
			baseWidth = baseHeight * 3f/2f;
		}
		
		// Calculate actual values
		var verticalDelta = CamerasManager.main.ScreenRectInUnits.height / 2f - baseHeight;
		var horizontalDelta = CamerasManager.main.ScreenRectInUnits.width / 2f - baseWidth;

		// When the vertical spare is at least the horizontal one, the width fits the base and the
		// height follows the main aspect. For example, a 4:3 main rectangle of 2048 × 1536 gives
		// spares of 0 and 0, so the half-width is 1024 and the half-height is 1024 / 1.3333 = 768.
		if (verticalDelta >= horizontalDelta)
		{
			_halfWidth = baseWidth;
			_halfHeight = baseWidth / CamerasManager.main.cachedAspect;
		}
		else
		{
			_halfHeight = baseHeight;
			_halfWidth = baseHeight * CamerasManager.main.cachedAspect;
		}
		
		var camTransform = CamerasManager.main.cachedTransform;
		
		var camPosition = camTransform.position;
		
		// Shift vertically a bit
		_verticalShift = camPosition.y;
		
		// Screen rect finally
		_screenRect = new ScreenRect(
			camPosition,
			_halfWidth * 2f,
			_halfHeight * 2f);
		
		// Pixels per world unit for the puzzle rectangle.
		_worldToScreenMultiplier = Screen.height / _screenRect.height;
	
		// Consider this value calculated
		_calculated = true;
	}
}
