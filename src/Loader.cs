/*
 * Runs the game's startup once the scene is ready. If ScenesManager already reports the scene
 * loaded, Start calls Load directly. Otherwise it waits for OnSceneLoaded, unsubscribes on the
 * first call, and then loads. Load connects the game service if needed, initializes controllers in
 * a fixed order and then the views, and finally starts the music and applies offline progression.
 */
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
    public class Loader : MonoBehaviour
    {
        private void Start()
        {
            if (GlobalSingleton<ScenesManager>.Instance.IsSceneLoaded)
            {
                Load();
            }
            else
            {
                GlobalSingleton<ScenesManager>.Instance.OnSceneLoaded += ScenesManager_OnSceneLoaded;
            }
        }

        void ScenesManager_OnSceneLoaded(ScenesManager.Scene scene)
        {
            // Unsubscribing first means Load runs only once even if more scene-loaded events
            // arrive; the scene argument is ignored.
            GlobalSingleton<ScenesManager>.Instance.OnSceneLoaded -= ScenesManager_OnSceneLoaded;
            Load();
        }

        void Load()
        {
            if (!SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.IsConnected)
            {
                SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.Connect();
            }

            // ProgressionController and CombatController are pre-initialized first and fully
            // initialized later. FriendsController.Initialize, a few calls down, already calls
            // ProgressionController.FriendsController_OnFriendChange and TreasuresController.
            Singleton<ProgressionController>.Instance.PreInitialize();
            Singleton<CombatController>.Instance.PreInitialize();
            Singleton<StagesController>.Instance.Initialize();
            Singleton<PowerUpsController>.Instance.Initialize();
            Singleton<PlayerController>.Instance.Initialize();
            Singleton<FriendsController>.Instance.Initialize();
            Singleton<MissionsController>.Instance.Initialize();
            Singleton<ProgressionController>.Instance.Initialize();
            Singleton<ResetController>.Instance.Initialize();
            Singleton<RabbitcornController>.Instance.Initialize();
            Singleton<TutorialController>.Instance.Initialize();
            Singleton<StoryController>.Instance.Initialize();

            // EffectController and CombatController's full Initialize run after all controller
            // setup, and the views come after those.
            Singleton<EffectController>.Instance.Initialize();
            Singleton<CombatController>.Instance.Initialize();

            Singleton<ExitView>.Instance.Initialize();
            Singleton<LevelView>.Instance.Initialize();
            Singleton<MissionsView>.Instance.Initialize();
            Singleton<UpgradeView>.Instance.Initialize();
            Singleton<PurchaseFriendView>.Instance.Initialize();
            Singleton<TreasuresView>.Instance.Initialize();
            Singleton<TutorialView>.Instance.Initialize();
            Singleton<OptionsView>.Instance.Initialize();

            GlobalSingleton<AudioController>.Instance.PlayBattleMusic();
            GlobalSingleton<AudioController>.Instance.PlayAmbientBattleMusic();
            // Offline progression is applied last, after every controller and view has been
            // initialized.
            Singleton<OfflineController>.Instance.SetOfflineProgression();
        }
    }
}
