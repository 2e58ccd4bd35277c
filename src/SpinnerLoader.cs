/*
 * Turns this object 30 degrees around Vector3.back every 0.1 seconds, which is 300 degrees a
 * second in steps. Unity stops the coroutine when the object is deactivated, so each OnEnable
 * starts a single new loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpinnerLoader : MonoBehaviour
{
    private void OnEnable()
    {
        StartCoroutine(Rotate());
    }

    IEnumerator Rotate()
    {
        while (true)
        {
            transform.Rotate(Vector3.back, 30f);

            yield return new WaitForSeconds(0.1f);
        }
    }
}
