/*
 * Spins this object about Z at velocity degrees per second, optionally from a random start angle.
 */
using UnityEngine;

public class UIRotate : MonoBehaviour
{
    float curRotate;
    [SerializeField]
    private float velocity = 120f;
    [SerializeField]
    private bool randomRotateAtStart = true;

    void Start()
    {
        if (randomRotateAtStart)
        {
            // The int overload excludes 360, giving a whole angle from 0 to 359.
            curRotate = Random.Range(0, 360);
        }
    }
    void Update()
    {
        curRotate += velocity * Time.deltaTime;
        transform.localRotation = Quaternion.Euler(0, 0, curRotate);
    }

    public void ResetRotation(float rot = 0)
    {
        curRotate = rot;
        transform.localRotation = Quaternion.Euler(0, 0, curRotate);
    }
}
