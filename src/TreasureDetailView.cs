/*
 * A single popup that shows one treasure's icon, name, effect and lore. Show fills the fields
 * before activating the panel and plays the open sound. Hide plays the close sound, deactivates
 * the panel and clears every field, so no earlier treasure remains visible on the next opening.
 */
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.RabbitsVsMutants
{
    public class TreasureDetailView : Singleton<TreasureDetailView>
    {
        [SerializeField]
        private RectTransform _treasureDetailPanel;

        [SerializeField]
        private Image _treasureImage;

        [SerializeField]
        private TMP_Text _treasureNameText;

        [SerializeField]
        private TMP_Text _treasureEffectDescriptionText;

        [SerializeField]
        private TMP_Text _treasureLoreDescriptionText;

        /// <summary>
        /// Called from the reset result, the treasure rows and the purchase view. The treasure must
        /// not be null, because SetInfo reads its members directly.
        /// </summary>
        public void Show(Treasure treasure)
        {
            SetInfo(treasure);
            AudioController.Instance.PlayOpenButtonSound();
            _treasureDetailPanel.gameObject.SetActive(true);
        }

        public void Hide()
        {
            AudioController.Instance.PlayCloseButtonSound();
            _treasureDetailPanel.gameObject.SetActive(false);
            Reset();
        }

        private void SetInfo(Treasure treasure)
        {
            _treasureImage.sprite = treasure.Icon;
            _treasureNameText.text = treasure.Name;
            _treasureEffectDescriptionText.text = treasure.EffectDescription;
            _treasureLoreDescriptionText.text = treasure.LoreDescription;
        }

        private void Reset()
        {
            _treasureImage.sprite = null;
            _treasureNameText.text = string.Empty;
            _treasureEffectDescriptionText.text = string.Empty;
            _treasureLoreDescriptionText.text = string.Empty;
        }
    }
}
