/*
 * Tests that drive the settings screen through the Player and Host harness and check what each
 * control leaves behind: knob positions, "ChangeSetting" messages, PlayerPrefs values, audio
 * volumes and highlight alpha. Every test first calls OpenSettings, which starts the game and taps
 * into the screen. The asserts fix the mapping of a slider knob: world x = value * 600 - 300, so 0
 * sits at -300, 1 at 300 and 0.25 at -150.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class SettingsTests : GameTest
{
    /// <summary>
    /// The three settings that have a draggable slider; the first test drags each of them in turn.
    /// </summary>
    static readonly EnumLibrary.SettingsEnum[] Sliders = { EnumLibrary.SettingsEnum.Music, EnumLibrary.SettingsEnum.CarSounds, EnumLibrary.SettingsEnum.Voice };

    /// <summary>
    /// Concatenating the enum gives its name, so Voice looks up "Voice_slider" and then its child
    /// "button", the knob.
    /// </summary>
    static Transform Knob(EnumLibrary.SettingsEnum setting) { return GameObject.Find(setting + "_slider").transform.Find("button"); }

    /// <summary>
    /// Reads the alpha of a named child's shared material; the tests sample "touchEffect" to see
    /// the press highlight and "active" for the switched-on look.
    /// </summary>
    static float Alpha(EnumLibrary.SettingsEnum setting, string child)
    {
        return GameObject.Find(setting + "_slider").transform.Find(child).GetComponent<Renderer>().sharedMaterial.color.a;
    }

    /// <summary>
    /// Starts at the given screen size (1024x768 if none is given), taps the settings button and
    /// waits half a second before anything is read.
    /// </summary>
    static void OpenSettings(int width = 1024, int height = 768)
    {
        Player.Start(width, height);
        Player.Tap("btnSettings");
        Player.Wait(0.5f);
    }

    [Fact]
    public void DraggingASliderMovesItsKnobWithinTheTrackAndSendsAndSavesTheValue()
    {
        OpenSettings();
        var sent = new List<float>();
        // Only the value argument of each message is kept, so the asserts can check the stream of
        // values sent during a drag.
        Messenger.AddListener<EnumLibrary.SettingsEnum, float, EnumLibrary.ChangingSettingMode>("ChangeSetting", (s, v, m) => sent.Add(v));
        foreach (var setting in Sliders)
        {
            sent.Clear();
            var knob = Knob(setting);
            // Drags from the knob to screen x 672 at the same height; the knob is expected to stop
            // at world x 300, the right end of the track.
            Player.DragAt(Player.ScreenPointOf(knob.gameObject), new Vector2(672, Player.ScreenPointOf(knob.gameObject).y));
            Player.Wait(0.2f);
            Assert.Equal(300, knob.position.x, 0);
            // More than five messages means values are sent while the finger moves, not just once
            // at release.
            Assert.True(sent.Count > 5);
            Assert.Equal(1f, sent[sent.Count - 1], 2);
            Assert.Equal(1f, PlayerPrefs.GetFloat(setting.ToString()), 2);
        }
        // Both category volumes are expected at full after the car sounds and voice sliders end at
        // 1.
        Assert.Equal(1f, AudioController.NewCategory("01_Na_doroge/Sounds/Cars/").Volume, 2);
        Assert.Equal(1f, AudioController.NewCategory("01_Na_doroge/Sounds/Voice/").Volume, 2);

        var voice = Knob(EnumLibrary.SettingsEnum.Voice);
        // Dropping the knob at screen x 437 should give a value between 0.24 and 0.28, and the
        // knob must sit where the mapping puts it, e.g. 0.25 → -150.
        Player.DragAt(Player.ScreenPointOf(voice.gameObject), new Vector2(362 + 75, Player.ScreenPointOf(voice.gameObject).y));
        Assert.InRange(PlayerPrefs.GetFloat("Voice"), 0.24f, 0.28f);
        Assert.Equal(PlayerPrefs.GetFloat("Voice") * 600 - 300, voice.position.x, 0);

        // held left of its middle, the knob stops at the track's end however far the finger goes
        Vector2 grip = Player.ScreenPointOf(voice.gameObject) - new Vector2(20, 0);
        // The drag target is 648, short of the 672 used above, yet the knob is still expected to
        // reach 300 and the value 1.
        Player.DragAt(grip, new Vector2(648, grip.y));
        Assert.Equal(300, voice.position.x, 0);
        Assert.Equal(1f, PlayerPrefs.GetFloat("Voice"), 2);
        NoErrors();
    }

    [Fact]
    public void TappingASliderTogglesItsValueAndTheHighlightPulsesWhilePressed()
    {
        OpenSettings();
        var knob = Knob(EnumLibrary.SettingsEnum.CarSounds);
        Vector2 at = Player.ScreenPointOf(GameObject.Find("CarSounds_slider"));
        // Touch is held down by hand so the highlight can be sampled frame by frame before
        // release.
        Host.TouchDown(at.x, at.y);
        var seen = new HashSet<float>();
        for (int i = 0; i < 40; i++) { Host.Step(1); seen.Add(Alpha(EnumLibrary.SettingsEnum.CarSounds, "touchEffect")); }
        // More than ten distinct alpha values over 40 frames shows the highlight keeps changing
        // while pressed.
        Assert.True(seen.Count > 10);
        Host.TouchUp(at.x, at.y);
        Host.Step(2);
        // Car sounds start at 0.7 on this screen, so a tap without dragging is expected to switch
        // the value to 0.
        Assert.Equal(0f, PlayerPrefs.GetFloat("CarSounds"));
        // Two frames after release the knob is still on its way, so the move to the left end is
        // animated.
        Assert.True(knob.position.x > -300);
        Player.Wait(0.6f);
        Assert.Equal(-300, knob.position.x, 0);
        Assert.Equal(0f, Alpha(EnumLibrary.SettingsEnum.CarSounds, "active"));

        // A second tap sends the value back to 1 and the knob to the right end.
        Player.Tap("CarSounds_slider");
        Player.Wait(0.6f);
        Assert.Equal(300, knob.position.x, 0);
        Assert.Equal(1f, PlayerPrefs.GetFloat("CarSounds"));
        NoErrors();
    }

    [Fact]
    public void SlidersStartFromThePrefsElseFromTheDefaultsOfTheAspect()
    {
        PlayerPrefs.SetFloat("Voice", 0.25f);
        OpenSettings();
        // The stored 0.25 wins over the default and places the knob at -150.
        Assert.Equal(-150, Knob(EnumLibrary.SettingsEnum.Voice).localPosition.x, 0);
        // With no pref stored, the 1024x768 defaults apply: car sounds 0.7 (x 120), music 0.3 (x
        // -120).
        Assert.Equal(-300 + 600 * 0.7f, Knob(EnumLibrary.SettingsEnum.CarSounds).localPosition.x, 0);
        Assert.Equal(-300 + 600 * 0.3f, Knob(EnumLibrary.SettingsEnum.Music).localPosition.x, 0);

        Host.Reset();
        OpenSettings(1136, 640);
        // A 1136x640 screen uses a different music default, 0.225, putting the knob at -165.
        Assert.Equal(-300 + 600 * 0.225f, Knob(EnumLibrary.SettingsEnum.Music).localPosition.x, 0);
    }

    [Fact]
    public void TheMusicSwitchFadesTheMusicAndTheNextStartKeepsIt()
    {
        OpenSettings();
        var music = GameObject.Find("Music").GetComponent<AudioSource>();
        var slider = GameObject.Find("slider").transform;
        Player.Tap("MusicSlider");
        Player.Wait(0.2f);
        // Part way through, the volume lies between 0 and 0.3, so the music fades rather than
        // cutting off.
        Assert.True(music.volume > 0 && music.volume < 0.3f);
        Player.Wait(0.5f);
        Assert.Equal(0f, music.volume);
        // At volume 0 the source is still playing; the switch only silences it.
        Assert.True(music.isPlaying);
        Assert.Equal(-38, slider.localPosition.x, 0);
        Assert.Equal(0, PlayerPrefs.GetInt("BckgMusic"));

        // Quitting and resetting checks that the stored BckgMusic 0 brings the music back silent
        // and the switch still off.
        Host.Quit();
        Host.Reset();
        OpenSettings();
        music = GameObject.Find("Music").GetComponent<AudioSource>();
        Assert.Equal(0f, music.volume);
        Assert.Equal(-38, GameObject.Find("slider").transform.localPosition.x, 0);
        // While lockWidgets is set, the tap must leave the volume at 0.
        AppState.Instance.lockWidgets = true;
        Player.Tap("MusicSlider");
        Player.Wait(0.7f);
        Assert.Equal(0f, music.volume);
        AppState.Instance.lockWidgets = false;
        Player.Tap("MusicSlider");
        Player.Wait(0.7f);
        Assert.Equal(0.3f, music.volume);
        Assert.Equal(1, PlayerPrefs.GetInt("BckgMusic"));

        // switched off, the settings closed and opened again and switched back on before the fade-out ends
        Player.Tap("MusicSlider");
        Player.Key(KeyCode.Escape);
        Player.Tap("btnSettings");
        Player.Tap("MusicSlider");
        // After the full wait the volume is 0.3, so the fade-out started before closing must not
        // win over the later switch on.
        Player.Wait(0.7f);
        Assert.Equal(0.3f, music.volume);
        Assert.Equal(1, PlayerPrefs.GetInt("BckgMusic"));
        NoErrors();
    }
}
