using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spins the object every frame around the axis named by Axis. Any other string leaves it still.
/// </summary>
public class RotateController : MonoBehaviour
{
    public float Speed;
    public string Axis; //x|y|z

    public bool PlayOnStart = true;

    // Use this for initialization
    void Start()
    {
        if (PlayOnStart)
        {
            Rotate();
        }
    }


    private void OnEnable()
    {
        if (PlayOnStart)
        {
            Rotate();
        }
    }

    public IEnumerator RotateCoroutine()
    {
        while (true)
        {
            // A fixed step of Speed/4 degrees each frame, not scaled by deltaTime.
            float delta = Speed / 4;
            switch (Axis)
            {
                case "y":
                    transform.Rotate(Vector3.up * delta);
                    break;
                case "x":
                    transform.Rotate(Vector3.right * delta);
                    break;
                case "z":
                    transform.Rotate(Vector3.forward * delta);
                    break;
            }

            yield return new WaitForEndOfFrame();
        }
    }

    public void Stop()
    {
        StopAllCoroutines();
    }

    public void Rotate()
    {
        // Started by name. Stop ends it through StopAllCoroutines. A running one is stopped
        // first, as OnEnable and Start both call this on the first activation.
        StopCoroutine("RotateCoroutine");
        StartCoroutine("RotateCoroutine");
    }

}
