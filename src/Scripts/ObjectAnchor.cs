/// <summary>
/// Nine anchors in a 3x3 grid, listed row by row from UpperLeft.
/// </summary>
public enum ObjectAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
