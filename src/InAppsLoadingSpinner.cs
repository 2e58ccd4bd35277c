/*
 * Rotates a spinner while a purchase is in progress and hides it when InAppsManager raises
 * OnEndPurchase. StartSpin stops any running coroutine before starting a new one, so repeated
 * calls do not stack rotations.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InAppsLoadingSpinner : MonoBehaviour
{
    [SerializeField] private Transform _spinner;
    private Coroutine _spinRoutine;
    void Start()
    {
        // Subscribing here and unsubscribing in OnDestroy keeps the manager from calling EndSpin
        // on a destroyed spinner; InAppsManager.Instance must already be set.
        InAppsManager.Instance.OnEndPurchase += EndSpin;
    }

    void OnDestroy()
    {
        InAppsManager.Instance.OnEndPurchase -= EndSpin;
    }
    
    public void StartSpin()
    {
        _spinner.gameObject.SetActive(true);
        if (_spinRoutine != null)
        {
            StopCoroutine(_spinRoutine);
        }
        _spinRoutine = StartCoroutine(Spin());
    }

    public void EndSpin()
    {
        if (_spinRoutine != null)
        {
            StopCoroutine(_spinRoutine);
            _spinRoutine = null;
        }
        _spinner.gameObject.SetActive(false);
    }

    private IEnumerator Spin()
    {
        while (true)
        {
            // Thirty degrees every 0.1 s is 300 degrees per second; WaitForSeconds uses scaled
            // time.
            _spinner.Rotate(Vector3.back, 30);
            yield return new WaitForSeconds(0.1f);
        }
    }
}
