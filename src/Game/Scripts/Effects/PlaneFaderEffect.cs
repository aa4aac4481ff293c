/// <summary>
/// Three fade modes; FadeIn, value zero, is the enum's default.
/// </summary>
public enum PlaneFaderEffect { FadeIn, FadeOut, FadeBoth }
