/*
 * Plays the game-over popup's sound effects, one method per event, each passing its clip and the
 * shared audio source to AudioManager.PlaySound with the same true flag.
 */
using UnityEngine;

public class InGameGameOverAudio : MonoBehaviour
{
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip expSE;
    [SerializeField] private AudioClip chestOpenSE;
    [SerializeField] private AudioClip coinCollectSE;
    [SerializeField] private AudioClip packCompletedSE;

    public void OnCollectExp()
    {
        AudioManager.PlaySound(audioSource, expSE, true);
    }

    public void OnChestOpen()
    {
        AudioManager.PlaySound(audioSource, chestOpenSE, true);
    }

    public void OnCoinCollect()
    {
        AudioManager.PlaySound(audioSource, coinCollectSE, true);
    }

    public void OnPackCompleted()
    {
        AudioManager.PlaySound(audioSource, packCompletedSE, true);
    }
}
