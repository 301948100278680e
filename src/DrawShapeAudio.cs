/*
 * Plays one-shot sounds through AudioManager on a single source: a connect clip chosen by stroke
 * length, plus the completion and hint clips.
 */
using UnityEngine;

public class DrawShapeAudio : MonoBehaviour
{
    [SerializeField] private AudioSource audioSource;
    
    [SerializeField] private AudioClip[] connectClip;
    [SerializeField] private AudioClip completedClip;

    [SerializeField] private AudioClip hintClip;

    public void OnConnect(int numberDot)
    {
        // Counts past the end reuse the last clip: with 3 clips, numberDot 5 plays index 2.
        int clipIndex = Mathf.Min(numberDot, connectClip.Length-1);
        AudioManager.PlaySound(audioSource, connectClip[clipIndex]);
    }
    
    public void OnCompleted()
    {
        AudioManager.PlaySound(audioSource, completedClip);
    }

    public void OnHint()
    {
        AudioManager.PlaySound(audioSource, hintClip);
    }
}
