/*
 * Every call goes through Play. It finds the main camera's AudioSource once, loads each clip the
 * first time its sound is asked for and keeps both, then plays the clip as a one-shot. The other
 * methods only choose a SoundType: at random, by boss class, or by the kind and size of a stat
 * bonus.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the clips of Resources/Sounds/<SoundType> as one-shots on the main camera's AudioSource,
/// scaled by the player's SFX volume.
/// </summary>
public static class SoundEffectsController
{
    private static Dictionary<SoundType, AudioClip> _clips = new Dictionary<SoundType, AudioClip>();
    private static AudioSource _audioSource;

    public static void Play(SoundType type, float volume = 1, float pitch = 1)
    {
        // Unity's null check is also true for a destroyed source, so the AudioSource of a new main
        // camera is picked up again.
        if (_audioSource == null && Camera.main != null)
        {
            _audioSource = Camera.main.GetComponent<AudioSource>();
        }
        if (_audioSource == null)
        {
            return;
        }

        AudioClip clip;
        if (!_clips.TryGetValue(type, out clip))
        {
            clip = Resources.Load<AudioClip>("Sounds/" + type);
            // A missing clip is cached as null too, so Resources.Load is not tried again for that
            // sound.
            _clips.Add(type, clip);
        }
        if (clip != null)
        {
            _audioSource.pitch = pitch;
            _audioSource.PlayOneShot(clip, volume * SettingsMenu.SfxVolume);
        }
    }

    public static void PlayRandomFootStepSound()
    {
        Play(Random.Range(0, 2) == 0 ? SoundType.FootSteps : SoundType.FootSteps2);
    }

    public static void PlayRandomDmgSound()
    {
        // Random.Range with ints leaves out the top value, so this picks Dmg1 or one of the next
        // two enum values.
        Play(SoundType.Dmg1 + Random.Range(0, 3));
    }

    /// <summary>
    /// Boss classes 1 to 6 have their own roar; anything else (ordinary characters) plays none.
    /// </summary>
    public static void PlayBossSound(int bossClass)
    {
        if (bossClass >= 1 && bossClass <= 6)
        {
            Play(SoundType.Boss1Roar + (bossClass - 1));
        }
    }

    /// <summary>
    /// Bigger fame and money gains sound bigger; losses sound like damage.
    /// </summary>
    public static void PlayStatBonusSound(StatBonus statBonus)
    {
        if (statBonus == null)
        {
            return;
        }
        // Any loss plays a damage sound whatever its type; a value of exactly 0 goes on to the
        // type's normal sound.
        if (statBonus.Value < 0)
        {
            PlayRandomDmgSound();
            return;
        }
        switch (statBonus.Type)
        {
            case StatBonusType.Fame:
                // Fame of 1000 or more plays Fame3, from 100 up to 1000 Fame2, less Fame1; money
                // switches at 1000 in the same way.
                if (statBonus.Value >= 1000)
                {
                    Play(SoundType.Fame3);
                }
                else if (statBonus.Value >= 100)
                {
                    Play(SoundType.Fame2);
                }
                else
                {
                    Play(SoundType.Fame1);
                }
                break;
            case StatBonusType.Money:
                Play(statBonus.Value >= 1000 ? SoundType.Money2 : SoundType.Money1);
                break;
            case StatBonusType.Strength:
                Play(SoundType.Strength);
                break;
            case StatBonusType.Armor:
                Play(SoundType.DefensePing);
                break;
            case StatBonusType.Damage:
                Play(SoundType.Swipe);
                break;
            case StatBonusType.Lifespan:
                Play(SoundType.Milestone);
                break;
        }
    }
}
