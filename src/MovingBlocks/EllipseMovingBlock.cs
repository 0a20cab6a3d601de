/*
 * Moves a block from one column to another, with columns 2.1 units apart. It arcs up or down by
 * direction times 2.1 and back, then reports the block to the spawner's grid. SetNextDestination
 * does nothing, so each setup gives one move.
 */
using DG.Tweening;
using Grids;
using SnakeBalls;
using UnityEngine;

namespace MovingBlocks
{
    public class EllipseMovingBlock : MovingBlock
    {
        private const float spacing = 2.1f;
        public int initialPlaceX;
        public int destinationPlaceX;
        public int direction;

        protected override void SetInitialDestination()
        {
            // For example, initialPlaceX 1, destinationPlaceX 3 and center y 0 start the block at
            // x 2.1 and send it to x 6.3.
            var initial = new Vector3(initialPlaceX * spacing, centerPosition.y, 0);
            var destination = new Vector3(destinationPlaceX * spacing, centerPosition.y, 0);
            
            transform.position = initial;
            this.destination = destination;
        }

        protected override void SetNextDestination()
        {
        }

        public override void MoveToDestination(float duration)
        {
            LeanTween.moveX(gameObject, destination.x, duration)
                .setOnStart(() =>
                {
                    // The vertical tweens start with the horizontal one. Up takes the first half
                    // of duration and down takes the second half, so the block lands back on
                    // center y as x finishes.
                    LeanTween.moveY(gameObject, centerPosition.y + direction * spacing, duration / 2).setEaseInOutCirc()
                        .setOnComplete(() =>
                        {
                            LeanTween.moveY(gameObject, centerPosition.y, duration / 2).setEaseInOutCirc()
                                .setOnComplete(() =>
                                {
                                    // After landing, the grid is updated with this object's Block
                                    // component.
                                    Spawner.Instance.grid.UpdateItem(transform.GetComponent<SnakeBalls.Block>());
                                });
                        });
                });
        }
    }
}
