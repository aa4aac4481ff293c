/// <summary>
/// Serializable enum of app kinds; Full is the default value and NONE the last.
/// </summary>
[System.Serializable]
public enum MageAppType { Full, Lite, Single, NONE }
