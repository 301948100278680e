/*
 * Bobs the target up and down by setting its anchored y to a sine of time, leaving x unchanged.
 */
using UnityEngine;

public class UIWaveMove : MonoBehaviour
{
    [SerializeField]
    private RectTransform target;
    
    [SerializeField]
    float y0;
    [SerializeField]
    float phi0;
    [SerializeField]
    float amplitude = 10f;
    [SerializeField]
    float frequency = 1f;
    
    [SerializeField]
    private bool randomPhi0 = true;
    
    void Start()
    {
        if (randomPhi0)
        {
            // A random phase keeps several copies from moving in step.
            phi0 = Random.Range(-Mathf.PI, Mathf.PI);
        }
    }

    void Update()
    {
        UpdateWaveMove();
    }

    private void UpdateWaveMove()
    {
        // With amplitude 10 and frequency 1, y swings between y0 - 10 and y0 + 10 once per second.
        float newY = y0 + amplitude * Mathf.Sin(frequency * Mathf.PI * 2 * Time.time + phi0);
        var v = target.anchoredPosition;
        v.y = newY;
        target.anchoredPosition = v;
    }
}
