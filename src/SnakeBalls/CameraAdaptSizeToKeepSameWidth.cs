using System;
using UnityEngine;

namespace SnakeBalls
{
	/// <summary>
	/// Sets the orthographic size of the camera so it always shows width world units across,
	/// whatever the screen's aspect, and tells listeners the new size.
	/// </summary>
	[AddComponentMenu("SnakeBalls/CameraAdaptSizeToKeepSameWidth")]
	public class CameraAdaptSizeToKeepSameWidth : MonoBehaviour
	{
		public static Action<float> CameraSizeChanged;

		public Camera cameraComponent;
		public float width = 11;

		int screenWidth;
		int screenHeight;

		void Update()
		{
			if (Screen.width == screenWidth && Screen.height == screenHeight)
				return;

			screenWidth = Screen.width;
			screenHeight = Screen.height;

			cameraComponent.orthographicSize = width * 0.5f * screenHeight / screenWidth;

			if (CameraSizeChanged != null)
				CameraSizeChanged(cameraComponent.orthographicSize);
		}
	}
}
