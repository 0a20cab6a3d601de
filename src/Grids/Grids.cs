// The Grids namespace: MovingBlocks/EllipseMovingBlock.cs imports it but uses nothing from it, so it
// only needs to exist.
namespace Grids
{
}
