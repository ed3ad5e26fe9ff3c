/*
 * Shows an exit confirmation panel when Escape is pressed; on Android this includes the back
 * button. Input is polled every frame through UpdateManager after Initialize registers the view.
 * ExitGame saves progress and schedules local notifications before quitting.
 */
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
    public class ExitView : Singleton<ExitView>, ITickable
    {
        [SerializeField]
        private RectTransform _exitConfirmPanel;

        private bool _isVisible;

        void OnDestroy()
        {
            // Checking HasInstance keeps teardown from reaching for an UpdateManager that may
            // already be gone.
            if (Singleton<UpdateManager>.HasInstance)
            {
                Singleton<UpdateManager>.Instance.Remove(this);
            }
        }

        public void Initialize()
        {
            // Without this registration Tick never runs, and Escape does nothing.
            Singleton<UpdateManager>.Instance.Add(this);
        }

        private void Show()
        {
            if (_isVisible == false)
            {
                _isVisible = true;
                _exitConfirmPanel.gameObject.SetActive(true);
            }
        }

        public void ExitGame()
        {
            var persistanceManager = GlobalSingleton<PersistanceManager>.Instance;
            // Saving and scheduling notifications come before Application.Quit, so what they
            // record is the state at exit.
            persistanceManager.SaveData();

            GlobalSingleton<NotificationsController>.Instance.SetNotifications();
            Application.Quit();
        }

        public void Hide()
        {
            if (_isVisible == true)
            {
                _isVisible = false;
                _exitConfirmPanel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Tick the UI update
        /// </summary>
        /// <param name="realDeltaTime"> Unscaled delta time since las update</param>
        public void Tick(float realDeltaTime)
        {
            // GetKeyDown is true only in the frame of the press. Show ignores repeated presses
            // while the panel is open.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Show();
            }
        }
    }
}
