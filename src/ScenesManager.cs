using System;
using UnityEngine.SceneManagement;

namespace com.RalleVel.RabbitsVsMutants
{
    /// <summary>
    /// Loads scenes and tells when a load has finished. It listens from its Awake, so the instance
    /// made by the first scene also sees that scene's load.
    /// </summary>
    public class ScenesManager : GlobalSingleton<ScenesManager>
    {
        public enum Scene
        {
            GameScene
        }

        public event Action<Scene> OnSceneLoaded;

        private bool _isSceneLoaded;
        public bool IsSceneLoaded
        {
            get
            {
                return _isSceneLoaded;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // A duplicate made by a reload has just destroyed itself and must not listen.
            if (Instance != this)
                return;

            SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
        }

        public void LoadScene(Scene scene)
        {
            _isSceneLoaded = false;
            SceneManager.LoadScene(scene.ToString());
        }

        private void SceneManager_sceneLoaded(UnityEngine.SceneManagement.Scene loadedScene, LoadSceneMode mode)
        {
            _isSceneLoaded = true;

            if (OnSceneLoaded != null)
                OnSceneLoaded((Scene)Enum.Parse(typeof(Scene), loadedScene.name));
        }
    }
}
