// The settings view of the book scene: three volume sliders, the music switch and the close button, over the top
// bar (out of the bands where swipes turn packs and pages). It is a template: btnSettings's OpenUIView copies it
// into the UI container (laid out in the container's space), Escape or its close button destroys the copy.
// The music plays on "Music".
using System.Collections.Generic;
using UnityEngine;

public static partial class BookScene
{
    static void Settings(Transform containers)
    {
        var music = Node("Music", null);
        var source = music.AddComponent<AudioSource>();
        source.clip = Resources.Load<AudioClip>("UI/Sounds/BckgMusic");
        source.loop = true;
        source.playOnAwake = false;
        source.volume = 0.3f;
        music.AddComponent<BckgMusicController>();

        var view = Plane("settings", null, 0, 618, 70, 2048, 300, null, true);
        var locker = Node("settings_locker", view.transform, 0, 0, -10);
        locker.AddComponent<BoxCollider>().size = new Vector3(2048, 300, 0);
        locker.SetActive(false);
        var settings = new[] { EnumLibrary.SettingsEnum.Music, EnumLibrary.SettingsEnum.CarSounds, EnumLibrary.SettingsEnum.Voice };
        for (int i = 0; i < settings.Length; i++)
        {
            var slider = Node(settings[i] + "_slider", view.transform, 0, 100 - i * 90, -1);
            slider.AddComponent<BoxCollider>().size = new Vector3(700, 70, 0);
            slider.AddComponent<BoxCollider>().size = new Vector3(600, 60, 0);
            Plane("active", slider.transform, 0, 0, 0, 600, 20);
            Plane("touchEffect", slider.transform, 0, 0, -0.5f, 700, 70);
            Plane("button", slider.transform, 0, 0, -1, 60, 60);
            var controller = slider.AddComponent<SettingsController>();
            controller.buttonType = settings[i];
            controller.lockerObj = locker;
            controller.additLockerObj = GameObject.Find("locker");
        }
        var musicSlider = Plane("MusicSlider", view.transform, 620, 10, -1, 240, 100, null, true);
        Plane("slider", musicSlider.transform, 70, 0, -1, 90, 90);
        musicSlider.AddComponent<MusicSlider>();

        var close = Plane("settings_close", view.transform, 930, 100, -2, 100, 100, null, true).AddComponent<CloseUIView>();
        close.uiView = view;
        close.viewMode = MageAppUIViewMode.SettingsView;
        var open = containers.Find("btnSettings").gameObject.AddComponent<OpenUIView>();
        open.uiView = view;
        open.viewMode = MageAppUIViewMode.SettingsView;
        Language(view.transform);
        Links(view.transform);
        GameObject.Find("UIViewRecognizer").GetComponent<UIViewRecognizer>().views.Add(new UIViewRecognizer.ViewData
        {
            mode = MageAppUIViewMode.SettingsView, defName = "settings", names = new List<UIViewRecognizer.NameData>(),
        });
        view.SetActive(false);
    }
}
