// The GameSnake.DranolioComponents.LevelObjects namespace: the background roster and roulette import
// it but use nothing from it, so it only needs to exist.
namespace GameSnake.DranolioComponents.LevelObjects
{
}
