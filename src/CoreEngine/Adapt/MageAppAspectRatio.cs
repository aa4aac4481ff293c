/// <summary>
/// Serializable aspect kinds; AspectOthers, value zero, is the default key.
/// </summary>
[System.Serializable]
public enum MageAppAspectRatio { AspectOthers, Aspect4by3, Aspect3by2, Aspect16by10, Aspect16by9 }
