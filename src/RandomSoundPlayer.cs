/*
 * Plays a random clip from the list through this object's AudioSource, with slightly randomized
 * pitch and volume.
 */
using UnityEngine;

public class RandomSoundPlayer : MonoBehaviour
{
    [SerializeField] AudioClip[] audioClips;
    protected AudioSource audioSource;
    [SerializeField, Range(0, 0.5f)] float pitchRange = 0.1f;
    [SerializeField, Range(0, 1)] float volumeRange = 0.2f;
    [SerializeField, Range(0, 2)] float volumeBase = 1f;



    //-------------------------------------------------------------------------------



    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }



    //---------------------------------------------------------- 公開関数 ----------------------------------------------------------
    public void PlaySound() {

        // サウンドをランダムに再生
        audioSource.pitch = 1 + Random.Range(-pitchRange, pitchRange);
        // With the defaults, pitch falls in 0.9–1.1 and volume in 0.8–1.2. The integer
        // Random.Range excludes its upper bound, so any clip index is valid.
        audioSource.volume = volumeBase + Random.Range(-volumeRange, volumeRange);
        audioSource.PlayOneShot(audioClips[Random.Range(0, audioClips.Length)]);
    }
}
