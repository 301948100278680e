/*
 * Each frame, copies the target's local position, scale and rotation onto this object.
 */
using UnityEngine;

public class CopyLocalTransform : MonoBehaviour
{
    [SerializeField]
    private Transform target;

    void Update()
    {
        transform.localPosition = target.localPosition;
        transform.localScale = target.localScale;
        transform.localRotation = target.localRotation;
    }
}
