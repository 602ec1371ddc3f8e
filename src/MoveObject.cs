/*
 * Turns a transform about its Y axis by a given number of degrees over time, as a coroutine
 * reached through the static use instance that Awake sets.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class MoveObject : MonoBehaviour
{
    [NonSerialized]
    public static MoveObject use;

    public virtual void Awake()
    {
        use = this;
    }

    public virtual System.Collections.IEnumerator Rotation(Transform thisTransform, float rotateAmount, float speed)
    {
        Quaternion start = thisTransform.rotation;
        Quaternion end = start * Quaternion.Euler(0, rotateAmount, 0);
        // Progress per second is speed over the turn size: a 90-degree turn at speed 180 gives
        // rate 2 and ends in 0.5 s.
        float rate = 1.0f / Mathf.Abs(rotateAmount) * speed;
        float t = 0;
        while (t < 1.0f)
        {
            t += Time.deltaTime * rate;
            // Ends early if the transform was destroyed mid-turn.
            if (!thisTransform)
            {
                break;
            }
            thisTransform.rotation = Quaternion.Slerp(start, end, MathS.SmoothStep(0, 1, t));
            yield return null;
        }
    }
}
