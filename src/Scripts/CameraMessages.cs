/// <summary>
/// Two camera message values, CameraIsStabilizied being 0 and PlaceFloatingObjects 1.
/// </summary>
public enum CameraMessages { CameraIsStabilizied, PlaceFloatingObjects }
