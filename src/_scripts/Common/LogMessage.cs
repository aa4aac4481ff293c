using UnityEngine;

public static class LogMessage
{
    /// <summary>
    /// Writes a message to the Unity log at its type's level, prefixed by the class and object
    /// names, e.g. "Player (Hero): died"; Info and any other type go to Debug.Log.
    /// </summary>
    public static void Generate(LogMessageType type, string message, string className, string objectName)
    {
        string line = className + " (" + objectName + "): " + message;
        switch (type)
        {
            case LogMessageType.Error:
                Debug.LogError(line);
                break;
            case LogMessageType.Warning:
                Debug.LogWarning(line);
                break;
            default:
                Debug.Log(line);
                break;
        }
    }
}
