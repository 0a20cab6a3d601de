/*
 * Builds a row of five blocks around a world position and drives them as a group. SetWorldPosition
 * creates each block, mostly plain with a one-in-ten chance of trying a special kind. It attaches
 * an EllipseMovingBlock to each block, registers it, pairs up some of the five slots to swap
 * places, and adds every block to the spawner's grid. Nothing moves until a ball or snake body
 * first enters this object's trigger, which starts the remaining blocks toward their destinations
 * after a delay that depends on speed. A static recycle event removes blocks one by one, and when
 * the last is gone the holder unsubscribes, returns itself to the pool and clears its trigger flag
 * for reuse.
 */
using System.Collections.Generic;
using System.Linq;
using Models.Enums;
using UnityEngine;
using Random = UnityEngine.Random;

namespace MovingBlocks
{
    public class EllipseMovingBlockHolder : UniPool.PoolInstance
    {
        /// <summary>
        /// Holds the row's movers in slot order: index i is the block at horizontal place i - 2, so
        /// places -2..2 map to indices 0..4 while the row is whole. Entries are removed as blocks
        /// are recycled, so the list is empty again once a pooled holder goes back to the pool.
        /// </summary>
        [SerializeField] List<EllipseMovingBlock> _movingBlocks = new List<EllipseMovingBlock>();
        
        /// <summary>
        /// Set on the first qualifying trigger contact so the row is started only once, and cleared
        /// when the holder returns to the pool.
        /// </summary>
        bool _done;
        
        public void SetWorldPosition(Vector3 position)
        {
            // The subscription made here is removed only after every block of this row has been
            // recycled.
            SnakeBalls.Block.onBlockRecycled += OnBlockRecycled;
            transform.position = position;
            int minValue = SnakeBalls.SpawnManager.Instance.minBlockValue;
            int maxValue = SnakeBalls.SpawnManager.Instance.maxBlockValue;
            // Builds exactly five blocks, and the pairing below and the place + 2 and i - 2 index
            // mappings depend on that count.
            for (int i = 0; i < 5; i++)
            {
                SnakeBalls.Block block = null;
                // Integer Random.Range excludes its upper bound, so this branch has a 1 in 10
                // chance.
                if (Random.Range(0, 10) == 0)
                {
                    List<BlockTypes> types = ((BlockTypes[]) BlockTypes.GetValues(typeof(BlockTypes))).ToList();
                    // Starts at index 1, so the first value in the enum's order is never drawn
                    // here, and each other value is equally likely.
                    switch (types[Random.Range(1, types.Count())])
                    {
                        case BlockTypes.BombBlock:
                            int startValue = (int)SnakeBalls.BombManager.Instance.StartBombValue;
                            // Each special case falls back to a plain block with a random value
                            // from minValue to maxValue when the special one is not allowed: in
                            // colour mode, when its manager reports it unavailable or already in
                            // progress, or when its start value is above maxValue.
                            bool useSpecialBlock = !SnakeBalls.ColorModeManager.ModeEnabled && 
                                        SnakeBalls.BombManager.BombAvailable && 
                                        (startValue <= maxValue);
                            block = useSpecialBlock ? 
                                SnakeBalls.BombBlockFactory.Instance.CreateBlock() : 
                                SnakeBalls.BlockFactory.Instance.CreateBlock();
                            block.StartValue = useSpecialBlock ? 
                                startValue : 
                                Random.Range(minValue, maxValue + 1);
                            break;
                        case BlockTypes.FuryBlock:
                            startValue = (int)SnakeBalls.FuryManager.Instance.StartFuryValue;
                            useSpecialBlock = !SnakeBalls.ColorModeManager.ModeEnabled &&
                                   SnakeBalls.FuryManager.FuryAvailable &&
                                   !SnakeBalls.FuryManager.Instance.FuryInProgress &&
                                   SnakeBalls.FuryManager.Instance.furyOptionController.OptionReady && 
                                   (startValue <= maxValue);
                            block = useSpecialBlock ? 
                                SnakeBalls.FuryBlockFactory.Instance.CreateBlock() : 
                                SnakeBalls.BlockFactory.Instance.CreateBlock();
                            // Only a fury block that is actually spawned resets the option timer,
                            // and a fallback to a plain block leaves the timer untouched.
                            if (useSpecialBlock)
                            {
                                SnakeBalls.FuryManager.Instance.furyOptionController.ResetTimer();
                                block.StartValue = startValue;
                            }
                            else
                            {
                                block.StartValue = Random.Range(minValue, maxValue + 1);
                            }
                            break;
                        case BlockTypes.GhostBlock:
                            startValue = (int)SnakeBalls.GhostManager.Instance.StartGhostValue;
                            useSpecialBlock = !SnakeBalls.ColorModeManager.ModeEnabled &&
                                   SnakeBalls.GhostManager.Instance.isActiveAndEnabled &&
                                   !SnakeBalls.GhostManager.Instance.GhostInProgress &&
                                   (startValue <= maxValue);
                            block = useSpecialBlock ? 
                                SnakeBalls.GhostBlockFactory.Instance.CreateBlock() : 
                                SnakeBalls.BlockFactory.Instance.CreateBlock();
                            block.StartValue = useSpecialBlock ? 
                                startValue : 
                                Random.Range(minValue, maxValue + 1);
                            break;
                        case BlockTypes.SlowBlock:
                            startValue = (int)SnakeBalls.SlowManager.Instance.StartSlowValue;
                            useSpecialBlock = !SnakeBalls.ColorModeManager.ModeEnabled &&
                                   SnakeBalls.SlowManager.Instance.isActiveAndEnabled &&
                                   !SnakeBalls.SlowManager.Instance.SlowInProgress &&
                                   (startValue <= maxValue);
                            block = useSpecialBlock ? 
                                SnakeBalls.SlowBlockFactory.Instance.CreateBlock() : 
                                SnakeBalls.BlockFactory.Instance.CreateBlock();
                            block.StartValue = useSpecialBlock ? 
                                startValue : 
                                Random.Range(minValue, maxValue + 1);
                            break;
                        case BlockTypes.WinnerBlock:
                            // Draws from minValue to minValue + 9, and a draw above maxValue falls
                            // back to a plain block. For example, with min 5, max 8 and a draw of
                            // 12, a plain block is used.
                            startValue = Random.Range(minValue, minValue + 10);
                            useSpecialBlock = !SnakeBalls.ColorModeManager.ModeEnabled && 
                                   (startValue <= maxValue);
                            block = useSpecialBlock ? 
                                SnakeBalls.WinnerBlockFactory.Instance.CreateBlock() : 
                                SnakeBalls.BlockFactory.Instance.CreateBlock();
                            block.StartValue = useSpecialBlock ? 
                                startValue : 
                                Random.Range(minValue, maxValue + 1);
                            break;
                        case BlockTypes.GameOverBlock:
                            // The game-over block has no availability check, is created even in
                            // colour mode, and always starts at 0.
                            block = SnakeBalls.GameOverBlockFactory.Instance.CreateBlock();
                            block.StartValue = 0;
                            break;
                    }
                }
                else
                {
                    block = SnakeBalls.BlockFactory.Instance.CreateBlock();
                    block.StartValue = Random.Range(minValue, maxValue + 1);
                }
                // The mover is added at runtime, and OnBlockRecycled later destroys this
                // component, not the block's GameObject.
                EllipseMovingBlock movingBlock = block.gameObject.AddComponent<EllipseMovingBlock>();
                movingBlock.block = block;
                _movingBlocks.Add(movingBlock);
                SnakeBalls.BlockManager.Instance.Register(block);
            }
            
            // Chooses one or two pairs with equal odds. Each pair uses up two of the five places,
            // so at most four blocks move and at least one stays put.
            int directionsPairCount = Random.value < 0.5f ? 1 : 2;
            List<int> directionsAvailablePlaces = new List<int>(new[] {-2, -1, 0, 1, 2});
            for (int i = 0; i < directionsPairCount; i++)
            {
                // Draws two distinct places and makes their blocks swap: each one's destination is
                // the other's place, and they get opposite directions. Example: places -1 and 2
                // give index 1 destination 2 and index 4 destination -1.
                int placeOne = directionsAvailablePlaces[Random.Range(0, directionsAvailablePlaces.Count)];
                directionsAvailablePlaces.Remove(placeOne);
                int placeTwo = directionsAvailablePlaces[Random.Range(0, directionsAvailablePlaces.Count)];
                directionsAvailablePlaces.Remove(placeTwo);
                int direction = Random.value < 0.5f ? 1 : -1;
                _movingBlocks[placeOne + 2].destinationPlaceX = placeTwo;
                _movingBlocks[placeTwo + 2].destinationPlaceX = placeOne;
                _movingBlocks[placeOne + 2].direction = direction;
                _movingBlocks[placeTwo + 2].direction = -direction;
            }
            
            var normalBlocks = _movingBlocks.FindAll(movingBlock => movingBlock.block.BlockType == BlockTypes.Unknown);
            // Forces one plain block down to minValue so the row has a low-valued block. A row of
            // five special blocks has no plain one and is left as drawn.
            if (normalBlocks.Count > 0)
                normalBlocks[Random.Range(0, normalBlocks.Count)].block.StartValue = minValue;
            for (int i = 0; i < _movingBlocks.Count; ++i)
            {
                var movingBlock = _movingBlocks[i];
                movingBlock.initialPlaceX = i - 2;
                // Places still in the list were never paired, so those blocks get their own place
                // as destination and stay where they are.
                if (directionsAvailablePlaces.Contains(i - 2))
                {
                    movingBlock.destinationPlaceX = i - 2;
                }
                // Every block gets the same row centre, set after its place fields so the initial
                // destination is chosen with them in place.
                movingBlock.SetCenterPosition(position);
                SnakeBalls.Spawner.Instance.grid.Add(movingBlock.block);
            }
        }

        /// <summary>
        /// Runs for every recycled block in the game, so blocks from other rows find no match and
        /// are ignored.
        /// </summary>
        private void OnBlockRecycled(SnakeBalls.Block block)
        {
            EllipseMovingBlock ellipse = null;
            foreach (var movBlock in _movingBlocks)
            {
                if (movBlock.block != block) continue;
                ellipse = movBlock;
                break;
            }

            if (ellipse == null) return;
            _movingBlocks.Remove(ellipse);
            // Destroys only the mover component. Removing it from the list first keeps the loop in
            // OnTriggerEnter2D from reaching it.
            Destroy(ellipse);

            // After the last block is gone, the holder unsubscribes, returns itself to the pool
            // and clears _done so a reused instance can be started again.
            if (_movingBlocks.Count != 0) return;
            SnakeBalls.Block.onBlockRecycled -= OnBlockRecycled;
            DestroyPoolInstance();
            _done = false;
        }
        
        void OnTriggerEnter2D(Collider2D other)
        {
            if (_done) 
                return;
            
            // Only objects on the Ball or SnakeBody layers start the row, and any other contact
            // leaves _done false.
            if (other.gameObject.layer.Equals (LayerMask.NameToLayer ("Ball")) ||
                other.gameObject.layer.Equals(LayerMask.NameToLayer("SnakeBody")))
            {
                // The delay is Lerp(0.5, 0.1, t) with t = vertical velocity / max speed, which
                // Mathf.Lerp clamps to 0..1: at rest it is 0.5 s, at half speed 0.3 s, and at or
                // above max 0.1 s. The touching object must carry a Ball_MovementController.
                foreach (var movingBlock in _movingBlocks)
                {
                    // Unity's overloaded bool check skips movers that have already been destroyed.
                    if (movingBlock)
                        movingBlock.MoveToDestination(Mathf.Lerp(0.5f, 0.1f, other.GetComponent<SnakeBalls.Ball_MovementController>().VerticalVelocity / SnakeBalls.BallMovementManager.Instance.verticalSpeedMax));
                }
                _done = true;
            }
        }
    }
}
