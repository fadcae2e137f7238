/*
 * StartSwing records the current position and then moves the object up and back down over
 * swingDuration seconds. The height is swingSpeed times t times sin(t·π), with t from 0 to 1.
 * Update drives the motion and stops it once the timer passes the duration, leaving the object at
 * the recorded position.
 */
using UnityEngine;

public class RopeSwing : MonoBehaviour
{
    public Vector3 originalPosition;
    public float swingDuration = 2f;
    public float swingSpeed = 5f;

    bool isSwinging = false;
    float timer;

    void Start()
    {
    }

    void Update()
    {
        if (isSwinging)
        {
            timer += Time.deltaTime;
            float t = Mathf.Clamp01(timer / swingDuration);
            float swingOffset = Mathf.Sin(t * Mathf.PI) * swingSpeed;

            // At t = 0.5 with swingSpeed 5 the offset is 2.5 × 0.5 = 1.25. At t = 1 the sine is
            // zero, so the object ends where it began.
            transform.position = Vector3.Lerp(originalPosition, originalPosition + new Vector3(0, swingOffset), t);

            if (timer >= swingDuration)
            {
                isSwinging = false;
                timer = 0;
            }
        }
    }

    // This function can be called by another script or UI event
    public void StartSwing()
    {
        // Sets the base the swing starts from and returns to; calling again mid-swing restarts
        // from the current spot.
        originalPosition = transform.position;
        isSwinging = true;
        timer = 0;
    }
}
