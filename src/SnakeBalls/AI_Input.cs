/*
 * Input whose state is set by method calls. SetTarget stores only the target's x as
 * HorizontalTarget, Press sets Pressed and fires the down notification, and Release clears Pressed
 * without notifying.
 */
using UnityEngine;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/AI_Input")]
	public class AI_Input : Input_Base
	{
		float horizontalTarget = 0;
		bool pressed = false;

		#region Accessors

		public override bool Pressed
		{
			get
			{
				return pressed;
			}
		}

		public override float HorizontalTarget
		{
			get
			{
				return horizontalTarget;
			}
		}

		#endregion

		#region Public

		public void SetTarget(Vector2 target)
		{
			horizontalTarget = target.x;
		}

		public void Press()
		{
			pressed = true;

			if (pressed == true)
				NotifyOnDown();
		}

		public void Release()
		{
			pressed = false;
		}

		#endregion
	}
}
