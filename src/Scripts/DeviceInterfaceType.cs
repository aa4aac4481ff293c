/// <summary>
/// Three device interface kinds; Unknown is 0, the default of an unset field.
/// </summary>
public enum DeviceInterfaceType { Unknown, BigDevice, SmallDevice }
