using System;
using UnityEngine;

/// <summary>
/// Сбрасывает и запускает фоновый звук при включении этого объекта
/// </summary>
public class RestartFoneAudio : MonoBehaviour
{
    private AudioSource _audio;
    private Boolean _statePause;
    private Boolean _statePrevPlaying;
    public int foneAudioLevel = 1;

    void Awake()
    {
        _audio = GetComponent<AudioSource>();
        _statePause = false;
        _statePrevPlaying = false;
    }

    void Update()
    {
        // Retried every frame until an AudioSource is found; that frame does nothing else.
        if (_audio == null)
        {
            _audio = GetComponent<AudioSource>();
            return;
        }

        // оставляем выключенным
        if (!_statePause && foneAudioLevel != Application.loadedLevel)
        {
            _statePause = true;
            // Remembers whether the track was playing, so returning to the level resumes only
            // audio that was on before.
            _statePrevPlaying = _audio.isPlaying;
            _audio.Pause();  // NOTE! не использовать stop т.к. обнуляется позиция трека
            return;
        }

        // востонавливаем проигрывание фона
        if (_statePause && foneAudioLevel == Application.loadedLevel)
        {
            _statePause = false;
            // Play after Pause continues from the paused position.
            if (_statePrevPlaying)
            {
                _audio.Play();
            }
        }
    }
}
