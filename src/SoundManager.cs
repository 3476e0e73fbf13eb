using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    public AudioSource audioSource;
    /// <summary>
    /// 0 click, 1 no guess, 3 right guess, 4 wrong guess.
    /// </summary>
    public AudioClip[] clips;

    void Awake()
    {
        instance = this;
    }

    public void PlaySound(int index)
    {
        audioSource.PlayOneShot(clips[index]);
    }
}
