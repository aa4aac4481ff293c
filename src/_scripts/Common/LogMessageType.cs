/// <summary>
/// Log levels for LogMessage.Generate; Info is the default value.
/// </summary>
public enum LogMessageType
{
    Info,
    Warning,
    Error
}
