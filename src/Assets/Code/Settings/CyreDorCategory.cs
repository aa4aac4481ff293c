/// <summary>
/// Serializable enum of four categories; Kids, being first, is the default value.
/// </summary>
[System.Serializable]
public enum CyreDorCategory { Kids, Education, Entertainment, Games }
