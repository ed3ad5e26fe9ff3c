/*
 * Owns the game audio through four AudioSources added to this object in Awake: looping music,
 * looping ambient battle sound, general effects and a separate channel for hits. Clips are
 * assigned in the inspector, and the Play methods swap a clip into the matching source. The on/off
 * settings mute by volume instead of stopping playback, and each change is written to the current
 * save data. Start reads those saved flags back, which relies on Awake having already created the
 * sources.
 */
using SA.Common.Pattern;
using System.Collections.Generic;
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants {
    public class AudioController : GlobalSingleton<AudioController> {
        [Header("Music")]
        [SerializeField]
        private AudioClip _battleMusic;

        [SerializeField]
        private AudioClip _battleSounds;

        [Header("Sonido")]
        [SerializeField]
        private AudioClip _getRewardSound;
        [SerializeField]
        private AudioClip _openButtonSound;
        [SerializeField]
        private AudioClip _closeButtonSound;
        [SerializeField]
        private AudioClip _selectButtonSound;
        [SerializeField]
        private AudioClip _closeMenuSound;
        [SerializeField]
        private AudioClip _openMenuSound;
        [SerializeField]
        private AudioClip _purchaseSound;

        [SerializeField]
        private AudioClip _escapeFromBossSound;
        [SerializeField]
        private AudioClip _appearBossSound;
        [SerializeField]
        private AudioClip _rabbitcornSound;

        [SerializeField]
        private List<AudioClip> _speechSoundList;

        [SerializeField]
        private List<AudioClip> _hitsSoundList;

        /// <summary>
        /// These backing flags change only through the properties, which keep the source volumes
        /// and the save data in step.
        /// </summary>
        bool _isMusicOn;
        bool _isSoundOn;

        /// <summary>
        /// The sources are created in Awake rather than in the inspector: the music and ambient
        /// sources loop, and the two effect sources play once.
        /// </summary>
        AudioSource _musicSource;
        AudioSource _AmbientFxSource;
        AudioSource _FxHitSource;
        AudioSource _FxSource;

        public bool IsMusicOn {
            get {
                return _isMusicOn;
            }

            // Volume 0 mutes the music but keeps it playing, so turning music back on continues
            // from wherever the track has reached.
            set {
                _isMusicOn = value;
                _musicSource.volume = _isMusicOn ? 1 : 0;
                GlobalSingleton<PersistanceManager>.Instance.CurrentSaveData.IsMusicOn = _isMusicOn;
            }
        }

        public bool IsSoundOn {
            get {
                return _isSoundOn;
            }

            // One setting covers three sources: ambient, effects and hits all go to full or zero
            // volume together.
            set {
                _isSoundOn = value;
                if (_isSoundOn) {
                    _AmbientFxSource.volume = 1;
                    _FxSource.volume = 1;
                    _FxHitSource.volume = 1;
                } else {
                    _AmbientFxSource.volume = 0;
                    _FxSource.volume = 0;
                    _FxHitSource.volume = 0;
                }
                GlobalSingleton<PersistanceManager>.Instance.CurrentSaveData.IsSoundOn = _isSoundOn;
            }
        }

        /// <summary>
        /// base.Awake runs first. The sources must exist before Start, because the property setters
        /// called there write their volumes.
        /// </summary>
        protected override void Awake() {
            base.Awake();
            _musicSource = gameObject.AddComponent<AudioSource>();
            _musicSource.loop = true;

            _AmbientFxSource = gameObject.AddComponent<AudioSource>();
            _AmbientFxSource.loop = true;

            _FxSource = gameObject.AddComponent<AudioSource>();
            _FxHitSource = gameObject.AddComponent<AudioSource>();
        }

        void Start() {
            IsMusicOn = GlobalSingleton<PersistanceManager>.Instance.CurrentSaveData.IsMusicOn;
            IsSoundOn = GlobalSingleton<PersistanceManager>.Instance.CurrentSaveData.IsSoundOn;
        }

        /// <summary>
        /// The toggles go through the properties, so each flip also updates the volume and the save
        /// data.
        /// </summary>
        public void SwitchSound() {
            IsSoundOn = !_isSoundOn;
        }

        public void SwitchMusic() {
            IsMusicOn = !_isMusicOn;
        }

        public void PlayMusic(AudioClip music) {
            _musicSource.Stop();
            _musicSource.clip = music;
            _musicSource.Play();
        }

        public void PlayAmbientMusic(AudioClip music) {
            _AmbientFxSource.Stop();
            _AmbientFxSource.clip = music;
            _AmbientFxSource.Play();
        }

        /// <summary>
        /// Stopping first means a new effect cuts off any effect still playing on this source. Hits
        /// have their own source, so a hit and a menu or speech sound do not interrupt each other.
        /// </summary>
        public void PlayFxSound(AudioClip sound) {
            _FxSource.Stop();
            _FxSource.clip = sound;
            _FxSource.Play();
        }

        public void PlayHitFxSound(AudioClip sound) {
            _FxHitSource.Stop();
            _FxHitSource.clip = sound;
            _FxHitSource.Play();
        }

        public void PlayBattleMusic() {
            PlayMusic(_battleMusic);
        }

        public void PlayAmbientBattleMusic() {
            PlayAmbientMusic(_battleSounds);
        }

        public void PlayGetRewardSound() {
            PlayFxSound(_getRewardSound);
        }

        public void PlayOpenButtonSound() {
            PlayFxSound(_openButtonSound);
        }

        public void PlayCloseButtonSound() {
            PlayFxSound(_closeButtonSound);
        }

        public void PlaySelectButtonSound() {
            PlayFxSound(_selectButtonSound);
        }

        public void PlayCloseMenuSound() {
            PlayFxSound(_closeMenuSound);
        }

        public void PlayOpenMenuSound() {
            PlayFxSound(_openMenuSound);
        }

        public void PlayPurchaseSound() {
            PlayFxSound(_purchaseSound);
        }

        public void PlayEscapeFromBossSound() {
            PlayFxSound(_escapeFromBossSound);
        }

        public void PlayAppearBossSound() {
            PlayFxSound(_appearBossSound);
        }

        public void PlayRabbitcornSound() {
            PlayFxSound(_rabbitcornSound);
        }

        /// <summary>
        /// Random.Range with int bounds excludes the upper bound, so with 4 clips the index is 0 to
        /// 3. The list needs at least one clip.
        /// </summary>
        public void PlayRandomSpeechSound() {
            PlayFxSound(_speechSoundList[Random.Range(0, _speechSoundList.Count)]);
        }

        /// <summary>
        /// There is no range check here, so the index must lie within the speech list.
        /// </summary>
        public void PlaySpeechSound(int index) {
            PlayFxSound(_speechSoundList[index]);
        }

        public void PlayRandomHitSound() {
            PlayHitFxSound(_hitsSoundList[Random.Range(0, _hitsSoundList.Count)]);
        }
    }
}
