/*
 * Moves a block back and forth along a horizontal line through its centre, between points four
 * units to each side.
 */
using UnityEngine;

namespace MovingBlocks
{
	public class HorizontalMovingBlock : MovingBlock
    {	
		const float AngleIncrementationAmount = 0.1f;
		const float Radius = 10f;

		float HalfScreenWidthInUnits = 4f;
		
		protected override void SetInitialDestination ()
		{				
			destination = new Vector3 (centerPosition.x + (Random.Range(0,2) == 0 ? -HalfScreenWidthInUnits : HalfScreenWidthInUnits), centerPosition.y, 0);
		}

		protected override void SetNextDestination ()
		{			
			// Flips to the opposite side of the centre: centre x 1 with destination x -3 gives
			// next x 5.
			destination = new Vector3 (centerPosition.x + (destination.x - centerPosition.x < 0 ? HalfScreenWidthInUnits : -HalfScreenWidthInUnits), destination.y, 0);
		}
	}
}
