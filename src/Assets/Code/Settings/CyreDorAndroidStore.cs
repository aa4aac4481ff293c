/// <summary>
/// Serializable enum naming three Android stores, with None as its first value.
/// </summary>
[System.Serializable]
public enum CyreDorAndroidStore { None, GooglePlay, Amazon, Samsung }
