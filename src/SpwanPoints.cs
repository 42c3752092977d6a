/*
 * Lists of spawn and waypoint objects that CarSpwaner switches on by track id.
 */
using UnityEngine;

public class SpwanPoints : MonoBehaviour
{
    public GameObject[] spwanPoints;
    public GameObject[] wayPoints;
}
