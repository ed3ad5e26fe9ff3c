/*
 * Static UI helpers for enabling or disabling a button while fading its child graphics, and for
 * formatting seconds as short time text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.RabbitsVsMutants
{
    public static class UIHelper
    {
        public static void SetButtonInteractable(Button button, bool interactable, float disabledAlpha = .5f, int startIndex = 1)
        {
            // Nothing happens when the state already matches, so repeated calls do not overwrite
            // colors set elsewhere.
            if (button.interactable != interactable)
            {
                button.interactable = interactable;
                // Inactive children are included. Every graphic from startIndex on is set to white
                // or to white with disabledAlpha, which replaces any tint it had.
                Graphic[] graphics = button.GetComponentsInChildren<Graphic>(true);
                for (int i = startIndex; i < graphics.Length; i++) // skip parent gameobject
                {
                    graphics[i].color = interactable ? Color.white : new Color(1, 1, 1, disabledAlpha);
                }
            }
        }

        public static string FormatTime(float time)
        {
            // Always shows one decimal; for example, 7.5 becomes "7.5s".
            return string.Format("{0:0.0}s", time);
        }

        /// <summary>
        /// Examples: 3725 gives h=1 and m=2, so "1h 02m", and seconds are dropped once hours are
        /// shown. 3600 with showMinorZeros false gives "1h". 125 gives "2m 05s", 45 gives "45s",
        /// and 0 or less gives "0s".
        /// </summary>
        public static string FormatTime(int time, bool showMinorZeros = true)
        {
            if (time <= 0)
                return "0s";
            
            var h = Mathf.FloorToInt(time / 3600f);
            if (h > 0)
            {
                var m = Mathf.FloorToInt((time / 60f) % 60);
                if (showMinorZeros
                    || m > 0)
                    return string.Format("{0}h {1:00}m", h, m);
                else
                    return string.Format("{0}h", h);
            }

            var min = Mathf.FloorToInt(time / 60f);
            var s = Mathf.FloorToInt(time % 60);
            if (min > 0)
            {
                if (showMinorZeros
                    || s > 0)
                    return string.Format("{0}m {1:00}s", min, s);
                else
                    return string.Format("{0}m", min);
            }
            return string.Format("{0}s", s);
        }
    }
}
