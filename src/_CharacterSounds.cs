/*
 * Plays character sound effects either at once or after a delay counted in frames. PlaySoundEffect
 * plays a clip immediately or stores it as the pending clip, and Update counts the delay down each
 * frame and plays the pending clip when it reaches zero.
 */
using UnityEngine;

public class _CharacterSounds : MonoBehaviour
{
    #region Variables
    public AudioSource audioSoundEffects;
    public AudioSource audioVoices;
    [Space(10f)]
    public int delay;
    public AudioClip delaySE;

    [Header("Movement")]
    public AudioClip airdash;
    #endregion
    #region Main Functions

    private void Update()
    {
        if (delay > 0)
        {
            delay--;

            if (delay == 0)
            {
                audioSoundEffects.PlayOneShot(delaySE);
            }
        }
    }

    #endregion
    #region Secondary Functions

    public void PlaySoundEffect(AudioClip soundEffect = null, string soundEffectName = "", int newDelay = 0)
    {
        if (soundEffect != null)
        {
            if (newDelay == 0)
            {
                audioSoundEffects.PlayOneShot(soundEffect);
            }
            else
            {
                // A new delayed request replaces any pending clip rather than queuing behind it.
                delay = newDelay;
                delaySE = soundEffect;
            }
        }
        else
        {
            // Without a clip, the name picks one; "Airdash" is the only name recognised.
            if (soundEffectName == "Airdash")
            {
                soundEffect = airdash;
            }
            
            if (newDelay == 0)
            {
                audioSoundEffects.PlayOneShot(soundEffect);
            }
            else
            {
                delay = newDelay;
                delaySE = soundEffect;
            }
        }
    }

    #endregion
}
