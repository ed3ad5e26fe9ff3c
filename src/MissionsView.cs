/*
 * Builds a vertical list of mission panels from MissionsController and scrolls it to the player's
 * current mission when shown. Initialize places one prefab instance per mission at a fixed
 * vertical step and sizes the content to fit. Show sets the scroll position, updates the scroll
 * arrows and activates the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Numerics;

namespace com.RalleVel.RabbitsVsMutants
{
    /// <summary>
    /// Missions View.
    /// </summary>
    public class MissionsView : Singleton<MissionsView>, IView
    {
        /// <summary>
        /// Left keeps the int default of 0. Top is the negative vertical step between panels, so
        /// each row sits lower than the one before it.
        /// </summary>
        private int MISSION_PANEL_LEFT;
        private int MISSION_PANEL_TOP = -180;
        private int MISSION_PANEL_SPACING = 15;

        [SerializeField]
        private MissionPanel _missionsPanelPrefab;

        [SerializeField]
        private RectTransform _missionsPanel;

        [SerializeField]
        private ScrollRect _missionsScrollRect;

        [SerializeField]
        private RectTransform _missionsContent;

        [SerializeField]
        private Image _missionsScrollRectUpperArrow;

        [SerializeField]
        private Image _missionsScrollRectBottomArrow;

        private bool _isVisible;

        public void Initialize()
        {
            for (int i = 0; i < MissionsController.Instance.Missions.Length; i++)
            {
                MissionPanel missionPanel = Instantiate(_missionsPanelPrefab, _missionsContent);
                // Panel i is placed at y = i × -180, e.g. the mission at i = 2 sits at -360.
                missionPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(MISSION_PANEL_LEFT, i * MISSION_PANEL_TOP);
                missionPanel.Initialize(MissionsController.Instance.Missions[i], i);
            }

            // Height is 180 per mission minus the 15 spacing, e.g. 5 missions give 5 × 180 - 15 =
            // 885.
            _missionsContent.sizeDelta = new Vector2(_missionsContent.sizeDelta.x, -MISSION_PANEL_TOP * MissionsController.Instance.Missions.Length - MISSION_PANEL_SPACING);
        }

        public void Show()
        {
            if (MissionsController.Instance.NextMissionIndex > 0)
            {
                // In a ScrollRect, 1 is the top. With 10 missions and NextMissionIndex 4, the
                // position is 1 - 3/10 = 0.7.
                _missionsScrollRect.verticalNormalizedPosition = 1f - (float)(MissionsController.Instance.NextMissionIndex - 1) / MissionsController.Instance.Missions.Length;
            }
            else
            {
                _missionsScrollRect.verticalNormalizedPosition = 1f;
            }

            SetScrollRectArrows();

            _missionsPanel.gameObject.SetActive(true);
            _isVisible = true;
        }

        public void Hide()
        {
            _isVisible = false;
            _missionsPanel.gameObject.SetActive(false);
        }

        public void SetScrollRectArrows()
        {
            // Content no taller than the viewport needs no scrolling, so the ScrollRect is
            // disabled and both arrows are hidden.
            if (_missionsContent.rect.height <= _missionsScrollRect.viewport.rect.height)
            {
                _missionsScrollRect.enabled = false;
                _missionsScrollRectUpperArrow.gameObject.SetActive(false);
                _missionsScrollRectBottomArrow.gameObject.SetActive(false);
            }
            else
            {
                _missionsScrollRect.enabled = true;
                // The upper arrow appears whenever the list is not at the top, and the bottom
                // arrow whenever it is not at the bottom.
                _missionsScrollRectUpperArrow.gameObject.SetActive(_missionsScrollRect.verticalNormalizedPosition < 1);
                _missionsScrollRectBottomArrow.gameObject.SetActive(_missionsScrollRect.verticalNormalizedPosition > 0);
            }
        }
    }
}
