/*
 * Keeps the camera following the player's main ball vertically while its x and z stay fixed. The
 * first camera size change places the camera above the ball by a size-based offset and stores that
 * as the start position. After the first game load, each LateUpdate smooth-damps the camera's y
 * toward the ball's y plus that offset. Later loads put the camera back at the start position and
 * clear the damping velocity.
 */
using UnityEngine;
using GameFramework;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/CameraFollowController")]
	public class CameraFollowController : GameBehaviour
	{

		/// <summary>
		/// Approximate time in seconds that SmoothDamp takes to close the gap; larger values make
		/// the camera lag more.
		/// </summary>
		public float smoothTime = 0.5f;

		/// <summary>
		/// Stays false until the first OnLoadGame, so LateUpdate never reads the snake before a
		/// game is loaded.
		/// </summary>
		private bool _loaded = false;
		private Ball ball;
		/// <summary>
		/// SmoothDamp's running velocity, carried between frames by ref and cleared on reload so
		/// old motion doesn't carry into a new game.
		/// </summary>
		private float currentVelocity;

		private Vector3 initialPosition;

		/// <summary>
		/// Height of the camera above the ball; replaced by SetOffset once the camera size is
		/// known.
		/// </summary>
		float offset = 5;

		protected override void OnLoadGame()
		{
			_loaded = true;

			Debug.Log( "First level start: " + FirstLevelStart );

			// On the first level start the camera is not moved; each branch only logs which link
			// in the chain to the ball's movement controller is null and stops there.
			if ( FirstLevelStart )
			{
				if ( BallSnakeManager.Instance == null )
				{
					Debug.Log( "BallSnake.instance" );
					return;
				}
				else if ( BallSnakeManager.Instance.PlayerSnake == null )
				{
					Debug.Log( "BallSnake.instance.playersnake" );
					return;
				}
				else if ( BallSnakeManager.Instance.PlayerSnake.MainBall == null )
				{
					Debug.Log( "BallSnake.instance.PlayerSnake.MainBall" );
					return;
				}
				else if ( BallSnakeManager.Instance.PlayerSnake.MainBall.movementController == null )
				{
					Debug.Log( "BallSnake.instance.PlayerSnake.MainBall.movementController" );
					return;
				}
			}
			else
			{
				if ( transform == null )
				{
					Debug.Log( "transform" );
					return;
				}
				transform.position = initialPosition;
				currentVelocity = 0;
			}
		}

		protected override void OnAwake()
		{
			base.OnAwake();
			initialPosition = transform.position;

			// SetOffset unsubscribes itself, so only the first size change moves the camera.
			CameraAdaptSizeToKeepSameWidth.CameraSizeChanged += SetOffset;
		}

		void SetOffset( float size )
		{
			CameraAdaptSizeToKeepSameWidth.CameraSizeChanged -= SetOffset;

			// For example, a size of 10 gives an offset of 1.5, so the camera sits 1.5 units above
			// the ball.
			offset = size * 0.15f;
			Vector3 position = BallSnakeManager.Instance.PlayerSnake.MainBall.movementController.Position_Physical;
			position.y += offset;
			transform.position = new Vector3( initialPosition.x, position.y, initialPosition.z );
			// Stored so that later reloads return to this placement rather than the one from
			// Awake.
			initialPosition = transform.position;
		}

		void LateUpdate()
		{
			if ( _loaded )
			{
				UpdateFollow( Time.smoothDeltaTime );
			}
		}

		void UpdateFollow( float deltaTime )
		{
			if ( BallSnakeManager.Instance.PlayerSnake.MainBall == null )
			{
				return;
			}

			Vector3 heroPos = BallSnakeManager.Instance.PlayerSnake.MainBall.movementController.Position_Physical;

			Vector3 newPos = transform.position;
			// Smooths the camera's target height (its y minus the offset) toward the ball's y,
			// then adds the offset back, so the offset itself is never smoothed.
			newPos.y = (Mathf.SmoothDamp( newPos.y - offset, heroPos.y, ref currentVelocity, smoothTime, Mathf.Infinity, deltaTime )) + offset;
			transform.position = newPos;
		}

	}
}
