/*
 * Holds a target transform that other code can replace at runtime.
 */
using UnityEngine;



public class FindTarget : MonoBehaviour {

    public Transform target;

    public void ChangeTarget( Transform newTarget )
    {
        target = newTarget;
    }

}
