/*
 * Stores a stage's display name, set in the inspector, on the stage prefabs that StagesController
 * creates.
 */
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
    // ----- class -----
    public class Stage : MonoBehaviour
    {
        // ----- params -----

        [SerializeField]
        private string _name = default;

        // ----- public members -----

        public string Name
        {
            get
            {
                return _name;
            }
        }
    }
}
