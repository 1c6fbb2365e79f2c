/*
 * Plays clips from a list by index through one AudioSource; the first instance to wake becomes the
 * static reference.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager sm;

    [Header("AUDIO")]
    [SerializeField] public AudioSource audioSource;
    [SerializeField] public List<AudioClip> sounds;

    void Awake()
    {
        if (sm == null)
        {
            sm = this;
        }
    }

    public void playSound(int no)
    {
        // An index outside the sounds list throws ArgumentOutOfRangeException.
        audioSource.PlayOneShot(sounds[no]);
    }
}
