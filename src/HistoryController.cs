/*
 * An empty behaviour; its Start and Update do nothing.
 */
using com.RalleVel.RabbitsVsMutants;
using UnityEngine;

public class HistoryController : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
