/*
 * Places a pooled group of circular blocks. Setting the holder's position activates each listed
 * block, recentres it on that position and starts its movement.
 */
using System.Collections.Generic;
using UnityEngine;
using UniPool;

namespace MovingBlocks
{
    public class CircularMovingBlockHolder : PoolInstance
    {
        [SerializeField] private List<CircularMovingBlock> _movingBlocks = new List<CircularMovingBlock>();

        public void SetWorldPosition(Vector3 position)
        {
            transform.position = position;
            foreach (var movingBlock in _movingBlocks)
            {
                movingBlock.gameObject.SetActive(true);
                movingBlock.SetCenterPosition(position);
                movingBlock.MoveToDestination();
            }
        }
    }
}
