/*
 * Cycles the colour of every ball in a snake through the hue wheel while its fury lasts. Fury
 * start and stop events from the snake's fury controller turn this component on and off, so Update
 * runs only during fury. Stop restores each ball's own colour.
 */
using UnityEngine;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/FuryColorController")]
	public class FuryColorController : MonoBehaviour
	{
		public BallSnake snake;

		float elapsedTime;
		HSBColor hsbColor;
		Color furyColor;

		/// <summary>
		/// Disabling the component also stops Update, so no colour work happens outside fury.
		/// </summary>
		bool Activate
		{
			set
			{
				enabled = value;
			}
		}

		void Awake()
		{
			// Saturation and brightness are read once here; only the hue changes afterwards.
			hsbColor = new HSBColor( 0, FuryManager.Instance.s, FuryManager.Instance.b );

			snake.furyController.onFuryStart += OnFuryStart;
			snake.furyController.onFuryStop += OnFuryStop;

			Activate = false;
		}

		void OnDestroy()
		{
			if ( snake != null && snake.furyController != null )
			{
				snake.furyController.onFuryStart -= OnFuryStart;
				snake.furyController.onFuryStop -= OnFuryStop;
			}
		}

		void OnFuryStart()
		{
			elapsedTime = 0;
			Activate = true;

			// Coloured at once so the first fury frame already shows the override.
			UpdateColor();
		}

		void OnFuryStop()
		{
			ResetColor();

			Activate = false;
		}

		void Update()
		{
			if ( !FuryManager.FuryAvailable )
			{
				return;
			}

			if ( !snake.furyController.FuryInProgress ) 
			{
				return;
			}

			elapsedTime += Time.deltaTime;
			// Wraps into [0, loopPeriod), so the hue loops; with a period of 2 and 2.5 seconds
			// elapsed the time becomes 0.5.
			elapsedTime = Mathf.Repeat( elapsedTime, FuryManager.Instance.loopPeriod );

			UpdateColor();
		}

		void UpdateColor()
		{
			// For example, 0.5 seconds into a 2 second period gives a hue of 0.25.
			float progress = elapsedTime / FuryManager.Instance.loopPeriod;
			hsbColor.h = progress;
			furyColor = hsbColor.ToColor();

			SetColor( furyColor );
		}

		void ResetColor()
		{
			foreach ( var ball in snake.Balls )
			{
				ball.ResetColor();
			}
		}

		void SetColor( Color color )
		{
			// Colours the first BallCount entries of Balls, while ResetColor walks the whole
			// collection.
			for ( int i = 0; i < snake.BallCount; ++i )
			{
				var ball = snake.Balls[ i ];
				ball.OverrideColor( color );
			}
		}

	}
}
