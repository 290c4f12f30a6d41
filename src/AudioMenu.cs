/*
 * Holds four AudioSources taken from its first four children (master, music, sound effects and
 * voices, in that order) and asks the GameManager to apply stored volumes to them. Setup must run
 * before VolumeUpdate or PlaySFX, because both use the fields it fills. Menu sound effects all
 * play through the sound-effects source.
 */
using UnityEngine;

public class AudioMenu : MonoBehaviour
{
    GameManager gm;
    AudioSource audioMaster;
    AudioSource audioMusic;
    AudioSource audioSounds;
    AudioSource audioVoices;

    public AudioClip confirmSFX;
    public AudioClip cancelSFX;
    public AudioClip navigateSFX;

    public void Setup(GameManager gameManager)
    {
        gm = gameManager;
        // Child order is fixed: indices 0 to 3 map to master, music, sound effects and voices, so
        // reordering the children sends each volume to the wrong source.
        audioMaster = transform.GetChild(0).GetComponent<AudioSource>();
        audioMusic = transform.GetChild(1).GetComponent<AudioSource>();
        audioSounds = transform.GetChild(2).GetComponent<AudioSource>();
        audioVoices = transform.GetChild(3).GetComponent<AudioSource>();

        VolumeUpdate();
    }

    /// <summary>
    /// The empty default refreshes all four sources, and any name other than the four keys does
    /// nothing.
    /// </summary>
    public void VolumeUpdate(string audioName = "")
    {
        if (audioName == "")
        {
            gm.VolumeUpdate("Master", audioMaster);
            gm.VolumeUpdate("Music", audioMusic);
            gm.VolumeUpdate("SoundEffects", audioSounds);
            gm.VolumeUpdate("Voices", audioVoices);
        }
        else if (audioName == "Master")
        {
            gm.VolumeUpdate("Master", audioMaster);
        }
        else if (audioName == "Music")
        {
            gm.VolumeUpdate("Music", audioMusic);
        }
        else if (audioName == "SoundEffects")
        {
            gm.VolumeUpdate("SoundEffects", audioSounds);
        }
        else if (audioName == "Voices")
        {
            gm.VolumeUpdate("Voices", audioVoices);
        }
    }

    /// <summary>
    /// Plays the clip one-shot on the sound-effects source, so it overlaps clips already playing
    /// instead of cutting them off; an unknown name only prints a message.
    /// </summary>
    public void PlaySFX(string name = "")   
    {
        switch (name)
        {
            case ("Confirm"):
                audioSounds.PlayOneShot(confirmSFX);
                break;
            case ("Cancel"):
                audioSounds.PlayOneShot(cancelSFX);
                break;
            case ("Navigate"):
                audioSounds.PlayOneShot(navigateSFX);
                break;
            default:
                print("SFx?");
                break;
        }
    }
}
