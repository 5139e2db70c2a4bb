using UnityEngine;

/// <summary>
/// Plays music and effects in response to static flags set by other code. Each Update plays the
/// sound for every raised flag and clears it. One instance survives scene loads and any later copy
/// destroys itself. StaticData.typeMusic selects the track, and StaticData.music turns it on or
/// off.
/// </summary>
public class SoundControler : MonoBehaviour
{
    public static bool playStepGrass;
    public static bool playStepWater;
    public static bool playCoin;
    public static bool playClic;

    public static bool playHit;
    public static bool playDie;
    public static bool playBow;

    public AudioSource[] _audioHit;
    public AudioSource _audio;
    public AudioSource _music;
    public AudioClip soundBow;
    public AudioClip soundCoin;
    public AudioClip soundClic;
    public AudioClip soundDie;
    public AudioClip music1;
    public AudioClip music2;
    public AudioClip[] soundHit;

    /// <summary>
    /// -1 never matches StaticData.music, so the first Update applies the on/off setting.
    /// </summary>
    int oldMusic = -1;

    int currentMusic = 0;
    int randomSound = 0;
    float dtLastSound = 0;
    int currentAudio = 0;
    private static SoundControler singleton;

    void Awake()
    {
        Application.runInBackground = true;
        // The first instance persists across scenes, and a copy arriving with a new scene removes
        // its own object.
        if (singleton == null)
        {
            singleton = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        for (int c = 0; c < _audioHit.Length; c++)
        {
            _audioHit[c].volume = 0.2f;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (currentMusic != StaticData.typeMusic)
        {
            currentMusic = StaticData.typeMusic;
            if (currentMusic == 1)
            {
                _music.clip = music1;
            }
            if (currentMusic == 2)
            {
                _music.clip = music2;
            }

            _music.Play();
            _music.loop = true;
            // Resetting to -1 forces the check below to run this frame, which stops the freshly
            // played track when music is off.
            oldMusic = -1;
        }

        if (oldMusic != StaticData.music)
        {
            oldMusic = StaticData.music;
            if (oldMusic == 1)
            {
                _music.Play();
            }
            else
            {
                _music.Stop();
            }
        }

        dtLastSound += Time.deltaTime;

        // With sound off the flags are neither played nor cleared, so they stay raised until sound
        // is turned on.
        if (StaticData.sound == 1)
        {
            if (playClic)
            {
                playClic = false;
                _audio.PlayOneShot(soundClic);
            }

            if (playCoin)
            {
                playCoin = false;
                _audio.PlayOneShot(soundCoin);
            }

            if (playHit)
            {
                // Rotates through the hit sources, e.g. with three: 1, 2, 0, 1. Index 0 is used
                // only after a full turn.
                currentAudio++;
                if (currentAudio >= _audioHit.Length)
                {
                    currentAudio = 0;
                }

                playHit = false;
                // A hit is dropped, not queued, when the chosen source is still playing.
                if (!_audioHit[currentAudio].isPlaying)
                {
                    randomSound = UnityEngine.Random.Range(0, soundHit.Length);
                    _audioHit[currentAudio].PlayOneShot(soundHit[randomSound]);
                }
            }

            if (playBow)
            {
                playBow = false;
                // The bow shares source 0 and is skipped if it is busy, while a death always plays
                // on it.
                if (!_audioHit[0].isPlaying)
                {
                    _audioHit[0].PlayOneShot(soundBow);
                }
            }

            if (playDie)
            {
                playDie = false;
                _audioHit[0].PlayOneShot(soundDie);
            }
        }
    }
}
