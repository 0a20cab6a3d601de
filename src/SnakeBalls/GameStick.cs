/*
 * Turns a touch drag into a horizontal distance in centimetres and relays the touch button's press
 * through a static event. The object is a scene singleton, and only the kept instance subscribes
 * to the button.
 */
using UnityEngine;
using UniButton;
using System;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/GameStick")]
	public class GameStick : MonoBehaviour
	{
		/// <summary>
		/// Raised whenever the controlled button reports a press; subscribe and unsubscribe as a
		/// static event.
		/// </summary>
		public static Action onDown;

		public TouchButtonController touchButtonController;

		static GameStick instance;
		public static GameStick Instance
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// Positive when the finger has moved right of where the touch began, negative when left;
		/// not clamped. For example, 163 pixels at 326 dpi is half an inch, or 1.27 centimetres.
		/// </summary>
		public float Horizontal
		{
			get
			{
				// in pixel
				var distance = touchButtonController.CurrentTouchPosition.x - touchButtonController.StartTouchPosition.x;

				// value of one inch to pixel
				float pixelFactor = Screen.dpi;

				// if dpi is not available
				if ( pixelFactor <= 0 )
				{
					// Unity's Screen.dpi returns 0 when the density is unknown; this fallback
					// keeps the division defined.
					pixelFactor = defaultDPI;
				}

				// Debug
				debug_dpi = pixelFactor;

				// distance in centimeters
				float distanceInCentimeters = inchToCentimeters * ( distance / pixelFactor );

				// Debug
				debug_distanceInCentimeters = distanceInCentimeters;

				float horizontal = distanceInCentimeters;			

				// Debug
				debug_horizontal = horizontal;

				return horizontal;
			}
		}

		/// <summary>
		/// Used only when Screen.dpi gives no value.
		/// </summary>
		public float defaultDPI = 326f;
		public float inchToCentimeters = 2.54f;

		/// <summary>
		/// The debug fields only hold the last values computed in Horizontal for inspection;
		/// nothing reads them back.
		/// </summary>
		public float debug_dpi;
		public float debug_distanceInCentimeters;

		public float debug_horizontal;

		void Awake()
		{
			if ( instance == null )
			{
				instance = this;

				// Only the kept instance subscribes, so a destroyed duplicate never relays
				// presses.
				touchButtonController.controlledButton.onDown += OnDown;
			}
			else
			{
				Debug.LogWarning( "A singleton can only be instantiated once!" );
				Destroy( gameObject );
			}
		}

		void OnDestroy()
		{
			if ( instance == this )
			{
				instance = null;
			}

			if ( touchButtonController != null && touchButtonController.controlledButton != null )
			{
				touchButtonController.controlledButton.onDown -= OnDown;
			}
		}

		void OnDown()
		{
			if ( onDown != null )
			{
				onDown.Invoke();
			}
		}
	}
}
