/*
 * Rotates the object about its Z axis at speed * 50 degrees per second, with direction set by
 * clockwiseSpin, through a coroutine that is started and stopped by name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class SpinningObject : MonoBehaviour
{
    public bool clockwiseSpin = true;
    public uint speed = 1;

    private const uint speedFix = 50;

    private int sideSpinFix = 1;
    private bool animationEnabled = false;

    public void StartSpin()
    {
        // Clockwise maps to a negative Z angle.
        sideSpinFix = clockwiseSpin ? -1 : 1;
        animationEnabled = true;
        // Stopping first keeps only one Spinner running when StartSpin is called repeatedly.
        StopCoroutine("Spinner");
        StartCoroutine("Spinner");
    }

    public void StopSpin()
    {
        animationEnabled = false;
        StopCoroutine("Spinner");
    }

    // Infinite spinning coroutine
    IEnumerator Spinner()
    {
        while (animationEnabled)
        {
            // For example, speed 2 turns 2 * 50 = 100 degrees per second.
            gameObject.transform.Rotate(0, 0, sideSpinFix * (speed * speedFix) * Time.deltaTime);
            yield return null;
        }
    }
}
