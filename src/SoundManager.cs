/*
 * Central audio player reached through the static Instance set in Awake. Separate AudioSources
 * carry general effects, character voices, random background effects, ambient loops and music, so
 * a sound on one source does not cut off another. Effect methods return at once while the static
 * SoundOn is false. PlayMusic still assigns the clip when MusicOn is false, so ResumeMusic can
 * start it later. Start resets both flags to true and asserts that the main clips are assigned.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

    public static bool SoundOn = true;    
    public static bool MusicOn = true;

    // Audio source and clips
    public AudioSource audioSource;
    public AudioSource audioSourceRandom;
    public AudioSource audioSourceCharacter;
    public AudioSource ambientSoundSource; 
    public AudioSource musicSource;

    /// <summary>
    /// Static, so the value outlives this component and survives scene loads.
    /// </summary>
    static private bool musicHasPlayedOnce = false;
    public static bool MusicHasPlayedOnce {
        get {
            return musicHasPlayedOnce;
        }
        set {
            musicHasPlayedOnce = value;
        }
    }

    // UI Interaction
    public AudioClip musicMain;
    public AudioClip sfxPlayButton;
    public AudioClip sfxCameraButton;
    public AudioClip sfxBackgroundButton;
	public AudioClip sfxSplashSound;
    public AudioClip sfxOpenBox;
    public AudioClip sfxCloseBox;
    public AudioClip[] sfxChooseItem;

    // Character Clips
    public AudioClip sfxBoyOneLaugh;
    public AudioClip sfxBoyTwoLaugh;
    public AudioClip sfxBoyThreeLaugh;

    public AudioClip sfxGirlOneLaugh;
    public AudioClip sfxGirlTwoLaugh;
    public AudioClip sfxGirlThreeLaugh;

    // Character Giggles
    public AudioClip sfxBoyOneGiggle;
    public AudioClip sfxBoyTwoGiggle;
    public AudioClip sfxBoyThreeGiggle;

    public AudioClip sfxGirlOneGiggle;
    public AudioClip sfxGirlTwoGiggle;
    public AudioClip sfxGirlThreeGiggle;

    private static SoundManager instance;
    public static SoundManager Instance {
        get {
            return instance;
        }
    }

    /// <summary>
    /// Holds the ambient asset now playing, so PlayAmbientSound can stop and unload it before
    /// switching.
    /// </summary>
    private Object currentAmbientSoundObject;

    void Awake()
    {
		instance = this;
    }

    void Start()
    {
        DebugUtil.Assert(instance != null);
        DebugUtil.Assert(musicMain != null);
		DebugUtil.Assert(sfxPlayButton != null);
        DebugUtil.Assert(sfxSplashSound != null);
        DebugUtil.Assert(sfxOpenBox != null);

        SoundOn = true;    
        MusicOn = true;
    }

    void Update(){}
	
    public void FadeRandomAudioSource()
    {
        // iTween fades the random source to silence over one second, then calls RestoreVolume by
        // name on this GameObject, so that method's name must match the oncomplete string.
        iTween.AudioTo(gameObject, 
            iTween.Hash("audiosource", audioSourceRandom, 
            "volume", 0.0f, 
            "time", 1.0f, 
            "oncomplete", "RestoreVolume"
            )
        );
    }

    private void RestoreVolume()
    {
        // Stopping before resetting the volume to 1 keeps the faded clip from becoming audible
        // again and leaves the source at full volume for its next play.
        audioSourceRandom.Stop();
        audioSourceRandom.volume = 1.0f;
    } 

    public void PlaySoundEffect(AudioClip source)
    {
        if(!SoundOn) {
            return;
        }

        // Reassigning the clip cuts off whatever this shared source was playing.
        audioSource.clip = source;
        audioSource.Play();
    }

    public void PlayCharacterSoundEffect(Object source)
    {
        if (!SoundOn) {
            return;
        }

        // An object that is not an AudioClip becomes null through the as cast.
        audioSourceCharacter.clip = source as AudioClip;
        audioSourceCharacter.Play();
    }

    public void PlayRandomSoundEffect(AudioClip[] sources)
    {
        if(!SoundOn) {
            return;
        }

        // The integer Range excludes its max, so for three clips the index is 0, 1 or 2. Sources
        // must be non-empty.
        audioSource.clip = sources[UnityEngine.Random.Range(0, sources.Length)];
        audioSource.Play();
    }

    public void PlayRandomBackgroundSoundEffect(AudioClip[] sources)
    {
        if(!SoundOn) {
            return;
        }

        audioSourceRandom.clip = sources[UnityEngine.Random.Range(0, sources.Length)];
        audioSourceRandom.Play();
    }

    public void PlayMusic(AudioClip source)
    {
        musicSource.clip = source;
        if(MusicOn) {
            musicSource.Play();
        }
    }

    public void PlayAmbientSound(Object source)
    {
        if(!SoundOn) {
            return;
        }

        // Unity objects test false when null or destroyed, so the first call skips the unload.
        if(currentAmbientSoundObject) {
            ambientSoundSource.Stop();
            Resources.UnloadAsset(currentAmbientSoundObject);
        }

        currentAmbientSoundObject = source;
        ambientSoundSource.clip = currentAmbientSoundObject as AudioClip;
        ambientSoundSource.Play();
    }

    public void StopMusic(AudioClip source)
    {
        musicSource.clip = source;
        musicSource.Stop();
    }

    public void StopAllMusic()
    {
        musicSource.Stop();
    }

    public void ResumeMusic()
    {
        // Plays regardless of MusicOn.
        musicSource.Play();
    }
}
