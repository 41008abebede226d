/*
 * Singleton that loads every clip under Resources "Audio/Musics" and "Audio/SFX" into dictionaries
 * keyed by clip name. It adds three AudioSources to its own object: one for music, one for
 * one-shot effects and one for a single looping effect. Awake restores the mute flags and a global
 * volume ratio from PlayerPrefs, and the toggle and volume methods write them back. Every play
 * call multiplies its requested volume by that ratio.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour {
    private const string MUTE_MUSIC_PLAYERPREF = "Mute_Music";
    private const string MUTE_SFX_PLAYERPREF = "Mute_SFX";
    private const string VOLUME_PLAYERPREF = "Volume";

    private AudioSource _musicAudioSource, _sfxAudioSource, _sfxLoopAudioSource;

    /// <summary>
    /// Keeps the music track's own volume so that ChangeVolume can rescale it later without losing
    /// it.
    /// </summary>
    private float _musicAudioSourceVolume;
    private float _volumeRatio;

    private bool _sfxMuted;
    private bool _musicMuted;

    public Dictionary<string, AudioClip> musics = new Dictionary<string, AudioClip>();
    public Dictionary<string, AudioClip> sfxs = new Dictionary<string, AudioClip>();

    public float volume {
        get {
            return _volumeRatio;
        }
    }
    public bool sfxMuted {
        get {
            return _sfxMuted;
        }
    }
    public bool musicMuted {
        get {
            return _musicMuted;
        }
    }

    private static AudioManager _instance;
    public static AudioManager instance {
        get {
            return _instance;
        }
    }

    private void InitSingleton() {
        if (_instance != null) {
            Destroy(gameObject);
            return;
        }

        _instance = this;
    }

    void Awake() {
        InitSingleton();

        Init();
    }

    void Init() {
        AudioClip[] tMusics = Resources.LoadAll<AudioClip>("Audio/Musics");

        for (int i = 0; i < tMusics.Length; i++) {
            // Dictionary.Add throws if two clips share a name.
            musics.Add(tMusics[i].name, tMusics[i]);
        }

        AudioClip[] tSfxs = Resources.LoadAll<AudioClip>("Audio/SFX");

        for (int i = 0; i < tSfxs.Length; i++) {
            sfxs.Add(tSfxs[i].name, tSfxs[i]);
        }

        _musicAudioSource = gameObject.AddComponent<AudioSource>();
        _sfxAudioSource = gameObject.AddComponent<AudioSource>();
        _sfxLoopAudioSource = gameObject.AddComponent<AudioSource>();

        if (PlayerPrefs.HasKey(MUTE_MUSIC_PLAYERPREF)) {
            // Stored as "1" or "0"; any other string reads as unmuted.
            _musicMuted = PlayerPrefs.GetString(MUTE_MUSIC_PLAYERPREF) == "1";

            _musicAudioSource.mute = _musicMuted;
        }
        else {
            _musicMuted = false;
        }

        if (PlayerPrefs.HasKey(MUTE_SFX_PLAYERPREF)) {
            _sfxMuted = PlayerPrefs.GetString(MUTE_SFX_PLAYERPREF) == "1";

            _sfxAudioSource.mute = _sfxMuted;
            _sfxLoopAudioSource.mute = _sfxMuted;
        }
        else {
            _sfxMuted = false;
        }

        // With no saved value the ratio is 1, full volume.
        _volumeRatio = PlayerPrefs.HasKey(VOLUME_PLAYERPREF) ? PlayerPrefs.GetFloat(VOLUME_PLAYERPREF) : 1f;
    }

    public void PlayMusic(string pName, float pVolume = 1f, bool pLoop = true) {
        // Asking for the track that is already loaded returns at once, so it does not restart, and
        // the new volume and loop arguments are ignored.
        if (_musicAudioSource.clip && _musicAudioSource.clip.name == pName)
            return;

        _musicAudioSourceVolume = pVolume;

        // An unknown name throws KeyNotFoundException from the indexer; the same applies to every
        // dictionary lookup below.
        AudioClip tAudioClip = musics[pName];

        _musicAudioSource.time = 0f;
        _musicAudioSource.clip = tAudioClip;
        _musicAudioSource.volume = _musicAudioSourceVolume * _volumeRatio;
        _musicAudioSource.loop = pLoop;
        _musicAudioSource.Play();
    }

    public void StopMusic() {
        _musicAudioSource.Stop();
    }

    public void PlaySFX(string pName, float pVolume = 1f, float pPitch = 1f) {
        AudioClip tAudioClip = sfxs[pName];

        // The pitch stays set on the shared source and carries over to later one-shots.
        _sfxAudioSource.pitch = pPitch;
        _sfxAudioSource.PlayOneShot(tAudioClip, pVolume * _volumeRatio);
    }

    public void PlayMultiSFX(string pName, float pVolume = 1f) {
        AudioClip tAudioClip;

        int tSoundCount = 0;

        foreach (KeyValuePair<string, AudioClip> tKeyValuePair in sfxs) {
            // Counts the keys `pName_` followed by a number. Variants are expected to be
            // named `pName_0` up to `pName_(n-1)`: "Hit_0", "Hit_1" and "Hit_2" give a count of 3,
            // and the integer Random.Range picks 0, 1 or 2. With no match the count is 0,
            // Random.Range returns 0, and the lookup of `pName_0` throws.
            if (tKeyValuePair.Key.StartsWith(pName + "_") && int.TryParse(tKeyValuePair.Key.Substring(pName.Length + 1), out _)) {
                tSoundCount++;
            }
        }

        int soundRandom = Random.Range(0, tSoundCount);

        tAudioClip = sfxs[pName + "_" + soundRandom];

        _sfxAudioSource.PlayOneShot(tAudioClip, pVolume * _volumeRatio);
    }

    public void PlayLoopSFX(string pName, float pVolume) {
        AudioClip tAudioClip = sfxs[pName];

        _sfxLoopAudioSource.clip = tAudioClip;
        // This volume is set once here; ChangeVolume does not rescale a loop that is already
        // playing.
        _sfxLoopAudioSource.volume = pVolume * _volumeRatio;
        _sfxLoopAudioSource.loop = true;
        _sfxLoopAudioSource.Play();
    }

    public void StopSFXLoop() {
        _sfxLoopAudioSource.Stop();
    }
    public void ChangeVolume(float pValue) {
        // Exact float comparison; an unchanged value skips the PlayerPrefs write.
        if (_volumeRatio == pValue)
            return;

        _volumeRatio = pValue;

        // Only the music source is updated now; one-shot effects pick up the new ratio on their
        // next play call.
        _musicAudioSource.volume = _musicAudioSourceVolume * _volumeRatio;

        PlayerPrefs.SetFloat(VOLUME_PLAYERPREF, _volumeRatio);
    }

    public void ToggleMuteMusic(bool pUnMuted) {
        // `pUnMuted` true means "turn sound on". If the current mute flag already differs from it,
        // the requested state is already in effect and the method returns.
        if (_musicMuted != pUnMuted)
            return;

        _musicMuted = !pUnMuted;
        _musicAudioSource.mute = _musicMuted;

        // The confirm sound goes through the effects source, so it respects the effects mute
        // rather than the music one.
        PlaySFX("Btn_Confirm");

        PlayerPrefs.SetString(MUTE_MUSIC_PLAYERPREF, _musicMuted ? "1" : "0");
    }

    public void ToggleMuteSFX(bool pUnMuted) {
        if (_sfxMuted != pUnMuted)
            return;

        _sfxMuted = !pUnMuted;
        _sfxAudioSource.mute = _sfxMuted;
        _sfxLoopAudioSource.mute = _sfxMuted;

        // The effects mute is updated first, so the confirm sound is heard when turning effects on
        // and is silent when turning them off.
        PlaySFX("Btn_Confirm");

        PlayerPrefs.SetString(MUTE_SFX_PLAYERPREF, _sfxMuted ? "1" : "0");
    }

    private void OnDestroy() {
        // Clears the static reference, when it is this one, so a later AudioManager can take over.
        if (_instance == this) {
            _instance = null;
        }
    }
}
