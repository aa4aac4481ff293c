namespace EngineObjects
{
public static class CommonVariables
{
    // the time of the last frame, the one step for all the engine objects
    public static float TimeDelta;
}
}
