/*
 * Plays sounds asked for through static flags: other code sets playClic, playHit or playBow, and
 * the next Update plays that clip once and clears the flag, so several requests in one frame sound
 * once. Music follows StaticData.typeMusic, where 1 picks musicHome and any other value
 * musicClash, and restarts only when that value changes; both start at 0, so nothing plays until
 * it is set.
 */
using UnityEngine;

public class SoundControler : MonoBehaviour
{
    public static bool playClic = false;
    public static bool playHit = false;
    public static bool playBow = false;

    public AudioSource audioSource;
    public AudioClip clic;
    public AudioClip hit;
    public AudioClip bow;
    public AudioClip musicHome;
    public AudioClip musicClash;
    int typeMusic = 0;

    void Update()
    {
        if (playClic)
        {
            playClic = false;
            audioSource.PlayOneShot(clic);
        }
        if (playHit)
        {
            playHit = false;
            audioSource.PlayOneShot(hit);
        }
        if (playBow)
        {
            playBow = false;
            audioSource.PlayOneShot(bow);
        }
        if (typeMusic != StaticData.typeMusic)
        {
            typeMusic = StaticData.typeMusic;
            audioSource.clip = typeMusic == 1 ? musicHome : musicClash;
            audioSource.Play();
        }
    }
}
