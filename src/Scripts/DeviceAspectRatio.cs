/// <summary>
/// Enum of device aspect ratios; Unknown is the default value.
/// </summary>
public enum DeviceAspectRatio { Unknown, FourToThree, ThreeToTwo, SixteenToTen, SixteenToNine }
