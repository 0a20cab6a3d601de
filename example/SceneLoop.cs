// The host's part: what the game loop adds to the playing field - the skin items and applicators for the block colours
// and the snake's speed and orientation modes, and the debug colour picker (kept inactive, as a debug tool).
using SnakeBalls;
using UniSkin;
using UnityEngine;

namespace Example
{
    public partial class Scene
    {
        public GameObject DebugSkin;
        public ColorPicker ColorPicker;

        static partial void BuildLoop(Scene scene)
        {
            var skin = scene.DefaultSkin.gameObject;
            SkinItem<SkinItem_Color>(skin, "BlockBegin").color = Color.yellow;
            SkinItem<SkinItem_Color>(skin, "BlockEnd").color = Color.red;
            SkinItem<SkinItem_EBallSpeedMode>(skin, "BallSpeedMode");
            SkinItem<SkinItem_ESnakeOrientationMode>(skin, "SnakeOrientationMode");

            // On the BlockColorManager's object; they wake before their item names are set, so the skin is selected again.
            scene.Managers.AddComponent<SkinItemApplicator_BlockBegin>().skinItemName = "BlockBegin";
            scene.Managers.AddComponent<SkinItemApplicator_BlockEnd>().skinItemName = "BlockEnd";
            scene.SkinSelector.SelectSkin();

            // The picker edits the colour item named by its title, in the copies DebugSkinColor makes of the selector's skins.
            var debug = scene.DebugSkin = new GameObject("DebugSkinColor");
            debug.SetActive(false);
            debug.AddComponent<DebugSkinColor>().skinSelector = scene.SkinSelector;
            var skinColorPicker = debug.AddComponent<SkinColorPicker>();
            skinColorPicker.skinSelector = scene.SkinSelector;
            skinColorPicker.colorPicker = scene.ColorPicker = debug.AddComponent<ColorPicker>();
            scene.ColorPicker.Title = "BlockBegin";
            scene.ColorPicker.receiver = debug;
        }
    }
}
