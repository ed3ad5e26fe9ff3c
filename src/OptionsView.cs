/*
 * Options panel that toggles music and sound, opens the store page, shares a link, and shows the
 * platform achievements and leaderboard. The on/off image pairs mirror AudioController state at
 * Initialize and after each switch. If the game service is not connected, the request attaches a
 * one-shot handler and connects. That handler either opens the requested UI, first setting
 * OfflineController's omit flag so that returning from the external UI is not counted as offline
 * time, or shows an error dialog on disconnect.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

namespace com.RalleVel.RabbitsVsMutants
{
    public class OptionsView : Singleton<OptionsView>
    {
        /// <summary>
        /// Google Play Store URL
        /// </summary>
        private const string GOOGLE_PLAY_URL = "https://play.google.com/store/apps/details?id=com.example.game";

        /// <summary>
        /// iTunes URL
        /// </summary>
        private const string ITUNES_URL = "https://itunes.apple.com/us/app/example-game/id0000000000";

        [SerializeField]
        private RectTransform _optionsPanel;

        /// <summary>
        /// Music on button image
        /// </summary>
        [SerializeField]
        private Image _musicOnImage;

        /// <summary>
        /// Music off button image
        /// </summary>
        [SerializeField]
        private Image _musicOffImage;

        /// <summary>
        /// Sound on button image
        /// </summary>
        [SerializeField]
        private Image _soundOnImage;

        /// <summary>
        /// Sound off button image
        /// </summary>
        [SerializeField]
        private Image _soundOffImage;

        /// <summary>
        /// Share subject
        /// </summary>
        [SerializeField]
        private string _shareSubject;

        /// <summary>
        /// <see cref="_shareSubject"/>
        /// </summary>
        [SerializeField]
        private string _shareContent;

        /// <summary>
        /// Share content image
        /// </summary>
        [SerializeField]
        private Texture2D _shareTexture;

        /// <summary>
        /// Version text
        /// </summary>
        [SerializeField]
        private TMP_Text _versionText;

        /// <summary>
        /// Guards Show and Hide, so their sounds play only when visibility actually changes.
        /// </summary>
        private bool _isVisible;

        /// <summary>
        /// Initialize the element
        /// </summary>
        public void Initialize()
        {
            // The text comes from Application.version, the version set in the player settings.
            _versionText.text = $"v. {Application.version}";

            // Exactly one image of each pair is active, matching the current audio state.
            _musicOnImage.gameObject.SetActive(GlobalSingleton<AudioController>.Instance.IsMusicOn);
            _musicOffImage.gameObject.SetActive(!GlobalSingleton<AudioController>.Instance.IsMusicOn);

            _soundOnImage.gameObject.SetActive(GlobalSingleton<AudioController>.Instance.IsSoundOn);
            _soundOffImage.gameObject.SetActive(!GlobalSingleton<AudioController>.Instance.IsSoundOn);
        }

        /// <summary>
        /// Show the upgrades panel
        /// </summary>
        public void Show()
        {
            if (_isVisible == false)
            {
                _isVisible = true;

                GlobalSingleton<AudioController>.Instance.PlayOpenButtonSound();
                _optionsPanel.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Hide the upgrades panel
        /// </summary>
        public void Hide()
        {
            if (_isVisible == true)
            {
                _isVisible = false;

                GlobalSingleton<AudioController>.Instance.PlayCloseButtonSound();
                _optionsPanel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Rate us!
        /// </summary>
        public void RateUs()
        {
            GlobalSingleton<AudioController>.Instance.PlayOpenButtonSound();

            Application.OpenURL(GOOGLE_PLAY_URL);
        }

        /// <summary>
        /// Show achievements UI
        /// </summary>
        public void ShowAchievements()
        {
            GlobalSingleton<AudioController>.Instance.PlayOpenButtonSound();

            // When already connected the UI opens immediately. Otherwise it opens later, from the
            // connection handler.
            if (SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.IsConnected == true)
            {
                SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.ShowAchievementsUI();
            }
            else
            {
                // The handler is attached before Connect, so a state change raised during the call
                // is not missed.
                UM_GameServiceManager.OnConnectionStateChnaged += UM_GameServiceManager_OnConnectionStateChnaged_ShowAchievements;
                SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.Connect();
            }
        }

        /// <summary>
        /// Show ranking UI
        /// </summary>
        public void ShowRanking()
        {
            GlobalSingleton<AudioController>.Instance.PlayOpenButtonSound();

            if (SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.IsConnected == true)
            {
                SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardUI("leaderboard_level_ranking");
            }
            else
            {
                UM_GameServiceManager.OnConnectionStateChnaged += UM_GameServiceManager_OnConnectionStateChnaged_ShowRanking;
                SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.Connect();
            }
        }

        /// <summary>
        /// The handler stays attached through states other than connected and disconnected. It
        /// detaches on either of those two, so a later, unrelated connection does not reopen the
        /// UI.
        /// </summary>
        private void UM_GameServiceManager_OnConnectionStateChnaged_ShowAchievements(UM_ConnectionState connectionState)
        {
            //we checking our results
            if (connectionState == UM_ConnectionState.CONNECTED)
            {
                UM_GameServiceManager.OnConnectionStateChnaged -= UM_GameServiceManager_OnConnectionStateChnaged_ShowAchievements;

                // Set before opening the external UI, so that the pause and resume it causes do
                // not trigger offline progression.
                Singleton<OfflineController>.Instance.OmitOfflineProgression = true;
                SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.ShowAchievementsUI();

                return;
            }

            if (connectionState == UM_ConnectionState.DISCONNECTED)
            {
                UM_GameServiceManager.OnConnectionStateChnaged -= UM_GameServiceManager_OnConnectionStateChnaged_ShowAchievements;
                // The dialog object is created only for its effect; no reference to it is kept.
                new MobileNativeMessage("Google Play Games Error", "Could not login to Google Play Games");
            }
        }

        /// <summary>
        /// Mirrors the achievements handler, opening the same leaderboard id that ShowRanking uses.
        /// </summary>
        private void UM_GameServiceManager_OnConnectionStateChnaged_ShowRanking(UM_ConnectionState connectionState)
        {
            //we checking our results
            if (connectionState == UM_ConnectionState.CONNECTED)
            {
                UM_GameServiceManager.OnConnectionStateChnaged -= UM_GameServiceManager_OnConnectionStateChnaged_ShowRanking;

                Singleton<OfflineController>.Instance.OmitOfflineProgression = true;
                SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardUI("leaderboard_level_ranking");

                return;
            }

            if (connectionState == UM_ConnectionState.DISCONNECTED)
            {
                UM_GameServiceManager.OnConnectionStateChnaged -= UM_GameServiceManager_OnConnectionStateChnaged_ShowRanking;
                new MobileNativeMessage("Google Play Games Error", "Could not login to Google Play Games");
            }
        }

        /// <summary>
        /// Switch the music
        /// </summary>
        public void SwitchMusic()
        {
            // The click sound plays before the switch, so it is heard even when music is being
            // turned off.
            GlobalSingleton<AudioController>.Instance.PlaySelectButtonSound();
            GlobalSingleton<AudioController>.Instance.SwitchMusic();
            _musicOnImage.gameObject.SetActive(GlobalSingleton<AudioController>.Instance.IsMusicOn);
            _musicOffImage.gameObject.SetActive(!GlobalSingleton<AudioController>.Instance.IsMusicOn);
        }

        /// <summary>
        /// Switch the sound
        /// </summary>
        public void SwitchSound()
        {
            // The click plays before the switch, so turning sound off still plays this last click.
            GlobalSingleton<AudioController>.Instance.PlaySelectButtonSound();
            GlobalSingleton<AudioController>.Instance.SwitchSound();
            _soundOnImage.gameObject.SetActive(GlobalSingleton<AudioController>.Instance.IsSoundOn);
            _soundOffImage.gameObject.SetActive(!GlobalSingleton<AudioController>.Instance.IsSoundOn);
        }

        /// <summary>
        /// Open the default social network application
        /// </summary>
        public void Share()
        {
            GlobalSingleton<AudioController>.Instance.PlaySelectButtonSound();

            // _shareContent is a format string whose {0} receives the store link. Any other brace
            // in it makes string.Format throw.
            string content = string.Format(_shareContent, GOOGLE_PLAY_URL);

            UM_ShareUtility.ShareMedia(_shareSubject, content, _shareTexture);
        }
    }
}
