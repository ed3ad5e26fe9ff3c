/*
 * At Start, sets the object's rotation to a random angle between 0 and 360 degrees about the Z
 * axis.
 */
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
    public class RandomRotation : MonoBehaviour
    {
        void Start()
        {
            transform.rotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));
        }
    }
}
