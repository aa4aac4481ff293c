/// <summary>
/// Two camera kinds; Main is 0, so an unset field holds Main.
/// </summary>
public enum CameraType { Main, Basic }
