/*
 * Shared enums, plus two lazily built maps from enum values to their string keys.
 */
using System;
using System.Collections.Generic;

public static class EnumLibrary
{
    public enum NotificationType
    {
        LockMessage,
        EverythingIsReadyToPlay,
        ShowNextScreen,
        PrepareForPuzzleGaming,
        UnloadUnusedAssets,
        ActivateNewPack,
        ChangePage,
        ChangeSetting,
        PreparationEnded
    }

    public enum ScreenType { Main, Reader, Puzzle }

    public enum SettingsEnum { None, Music, CarSounds, Voice }

    /// <summary>
    /// Immediately is an alias of WithoutDelay, so both are 0 and compare equal.
    /// </summary>
    public enum ChangingSettingMode { WithoutDelay, InASpecificTime, Immediately = WithoutDelay }

    public enum BarType { TopMain, TopReader, Bottom }

    public enum FadeMode { FadeIn, FadeOut }

    private static Dictionary<NotificationType, string> _notifications;
    public static Dictionary<NotificationType, string> Notifications
    {
        get
        {
            if (_notifications == null)
            {
                _notifications = new Dictionary<NotificationType, string>();
                // Built on first read, with each key mapped to its own name; e.g. ChangePage maps
                // to "ChangePage".
                foreach (NotificationType type in Enum.GetValues(typeof(NotificationType)))
                    _notifications.Add(type, type.ToString());
            }
            return _notifications;
        }
    }

    private static Dictionary<SettingsEnum, string> _settings;
    public static Dictionary<SettingsEnum, string> Settings
    {
        get
        {
            if (_settings == null)
            {
                // None has no entry, so reading it with the indexer throws; the three other values
                // map to their names.
                _settings = new Dictionary<SettingsEnum, string>();
                _settings.Add(SettingsEnum.Music, "Music");
                _settings.Add(SettingsEnum.CarSounds, "CarSounds");
                _settings.Add(SettingsEnum.Voice, "Voice");
            }
            return _settings;
        }
    }
}
