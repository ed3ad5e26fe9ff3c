// Stand-in for the EZCameraShake plugin: shaking the camera is rendering only, so it does nothing here.
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShaker : MonoBehaviour
    {
        public void ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
        }
    }
}
