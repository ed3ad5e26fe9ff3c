/*
 * Plays a chest-opening effect: Play stores the sprite to reveal, shakes the camera, starts a
 * cyclic scale and the open animation. When that animation ends, the image's sprite is swapped
 * with the stored one, extra objects are shown and a final animation plays. After the swap
 * _finalSprite holds the original closed sprite, which OnDisable puts back.
 */
using EZCameraShake;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.RabbitsVsMutants
{
	public class MissionChestEffect : MonoBehaviour
	{
		[SerializeField]
		private float _shakeMagnitude = 2f;
		[SerializeField]
		private float _shakeRoughness = 10;
		[SerializeField]
		private float _shakeFadeInTime;
		[SerializeField]
		private float _shakeFadeOutTime = 5f;
		[SerializeField]
		private Image _image;
		[SerializeField]
		private EasingAnimation _openAnimation;
		public EasingAnimation OpenAnimation
		{
			get
			{
				return _openAnimation;
			}
		}
		[SerializeField]
		private EasingAnimation _endOpenAnimation;
		[SerializeField]
		private CameraShaker _shaker;
		[SerializeField]
		private CyclicScale _scaler;
		[SerializeField]
		private RectTransform[] _activateOnOpened;
		private Sprite _finalSprite;
		private bool _opened;

		/// <summary>
		/// Resets for reuse: if the opening finished, _finalSprite holds the original chest sprite
		/// and is put back; if it was cut short the image still shows the closed chest, and the
		/// opening's end is no longer awaited.
		/// </summary>
		protected virtual void OnDisable()
		{
			_scaler.enabled = false;
			_openAnimation.OnEnd -= EndAnimation;

			if (_opened)
			{
				_image.sprite = _finalSprite;
				_finalSprite = null;
				_opened = false;
			}

			// Revealed objects are hidden again whether or not the opening finished.
			for (int i = 0; i < _activateOnOpened.Length; i++)
				_activateOnOpened[i].gameObject.SetActive(false);
		}

		protected virtual void OnDestroy()
		{
			_openAnimation.OnEnd -= EndAnimation;
		}

		public void Play(Sprite finalSprite)
		{
			_finalSprite = finalSprite;

			_shaker.ShakeOnce(_shakeMagnitude, _shakeRoughness, _shakeFadeInTime, _shakeFadeOutTime);
			_scaler.enabled = true;

			// Subscribed on each play; EndAnimation removes itself, so each opening is handled
			// once.
			_openAnimation.OnEnd += EndAnimation;
			_openAnimation.Play();
		}

		private void EndAnimation(IEffectable animation)
		{
			_openAnimation.OnEnd -= EndAnimation;

			_scaler.enabled = false;
			// Swapped rather than overwritten, so the closed chest sprite is kept for OnDisable to
			// restore.
			Sprite tmpSprite = _image.sprite;
			_image.sprite = _finalSprite;
			_finalSprite = tmpSprite;
			_opened = true;
			
			for (int i = 0; i < _activateOnOpened.Length; i++)
				_activateOnOpened[i].gameObject.SetActive(true);

			_endOpenAnimation.Play();
		}
	}
}
