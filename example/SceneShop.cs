// The host's part: the start screen with its background shop (the snake and background rosters and roulettes, the
// win screen), the current background and the options stack, and the start controls, shown in the menu state only;
// wired as the game's scene wires them.
using System.Collections.Generic;
using Controllers;
using EnhancedUI.EnhancedScroller;
using Helpers.SwipeDetector;
using UniSkin;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Views.PanelViews;
using Views.PanelViews.ShopPanelView;
using Views.PanelViews.ShopPanelView.ShopItems;

namespace Example
{
    public partial class Scene
    {
        /// <summary>
        /// Set by BuildShop; its click handlers back the start, shop and close buttons.
        /// </summary>
        public StartScreenPanelView StartScreen;
        public Button ShopButton;
        public Button ShopCloseButton;
        public Button StartButton;
        /// <summary>Classic, versus and colour mode, in the game mode manager's order.</summary>
        public Button[] GameModeButtons;
        public BackgroundController Backgrounds;
        public SnakeRosterController SnakeRoster;
        public SnakeRouletteController SnakeRoulette;
        public BackgroundRosterController BackgroundRoster;
        public BackgroundRouletteController BackgroundRoulette;
        public YouWonScreenController YouWonScreen;
        /// <summary>
        /// Built inactive and activated only after its private fields and button listeners are set.
        /// </summary>
        public OptionsElement Options;

        /// <summary>
        /// The shop's snake skins (assets): Default has no skin of its own (the selector's default shows), the others
        /// colour the balls. The SkinManager holds them from before its Awake.
        /// </summary>
        public static List<ShopSkinData> SnakeSkins()
        {
            // Each index is cast to a SkinId, so the order of colors must follow SkinId's values.
            // The entry whose id is Default keeps an empty skin list.
            var skins = new List<ShopSkinData>();
            var colors = new[] { Color.white, Color.red, Color.green, Color.blue, Color.yellow };
            for (var i = 0; i < colors.Length; i++)
            {
                var id = (SkinId)i;
                // Created in memory as a ScriptableObject, standing where a project asset would.
                var data = ScriptableObject.CreateInstance<ShopSkinData>();
                data.name = id.ToString();
                // The id and a fresh skin list are set by field name before any skin or sprite is
                // added.
                Set(data, "_skinId", id);
                Set(data, "_skinList", new List<Skin>());
                if (id != SkinId.Default)
                {
                    // A non-default skin holds only a "Ball" colour item. The other items fall
                    // back to the selector's default skin.
                    var skin = new GameObject(id + "Skin").AddComponent<Skin>();
                    SkinItem<SkinItem_Color>(skin.gameObject, "Ball").color = colors[i];
                    data.SkinList.Add(skin);
                }
                // Every skin gets three sprites, named from the id with suffixes _0, _1 and _2.
                for (var j = 0; j < 3; j++) data.SkinSprites.Add(Icon(id + "_" + j));
                skins.Add(data);
            }
            return skins;
        }

        /// <summary>
        /// Runs after BuildGameplay, whose GameStateMenus and GameModes it reads, and it needs
        /// scene.Canvas.
        /// </summary>
        static partial void BuildShop(Scene scene)
        {
            // Added inactive so all four backgrounds are in BackgroundList before it wakes on
            // activation.
            var backgrounds = Add<BackgroundController>(scene.Canvas.transform, "BackgroundController", false);
            foreach (var id in new[] { BackgroundId.Wall, BackgroundId.Background2, BackgroundId.Background3, BackgroundId.Background4 })
            {
                var data = ScriptableObject.CreateInstance<ShopBackgroundData>();
                data.name = id.ToString();
                Set(data, "_backgroundId", id);
                Set(data, "_backgroundSprite", Icon(id.ToString()));
                Set(data, "_shopIconSprite", Icon(id + "Icon"));
                backgrounds.BackgroundList.Add(id, data);
            }
            backgrounds.gameObject.SetActive(true);
            scene.Backgrounds = backgrounds;

            var start = scene.StartScreen = Add<StartScreenPanelView>(scene.Canvas.transform, "StartScreen");
            // The start controls show only in the menu state, under the game state menus' "Menu".
            var menu = scene.GameStateMenus.transform.GetChild(0);
            scene.StartButton = NewButton(menu, "StartButton", start.OnStartButtonClicked);
            scene.ShopButton = NewButton(menu, "ShopButton", start.OnBackgroundShopButtonClicked);
            // One button per mode. Each stores its index i as a persistent int argument, so button
            // i selects gameModes[i]; for example, VersusModeButton passes 1.
            scene.GameModeButtons = new Button[scene.GameModes.gameModes.Count];
            for (var i = 0; i < scene.GameModeButtons.Length; i++)
            {
                scene.GameModeButtons[i] = NewButton(menu, scene.GameModes.gameModes[i].name + "ModeButton");
                UnityEventTools.AddIntPersistentListener(scene.GameModeButtons[i].onClick, scene.GameModes.SelectGameMode, i);
            }
            // The shop stays active and is shown through its CanvasGroup.
            var shop = start.BackgroundShop.gameObject;
            // Alpha 0 hides the shop and blocksRaycasts false lets clicks pass through while its
            // objects stay active.
            shop.AddComponent<CanvasGroup>().alpha = 0;
            shop.GetComponent<CanvasGroup>().blocksRaycasts = false;
            // Stored before the roulettes are wired, because Roulette takes this button's Image as
            // its back button.
            scene.ShopCloseButton = NewButton(shop.transform, "CloseButton", start.OnBackgroundShopCloseButtonClicked);

            // Inactive under the shop, and stored before Roulette hands it to both roulettes.
            var youWon = Add<YouWonScreenController>(shop.transform, "YouWonScreen", false);
            NewButton(youWon.transform, "CloseButton", youWon.Close);
            scene.YouWonScreen = youWon;

            // The cell prefabs, inactive as assets are, each a button.
            var skinItem = Add<ShopSkinItem>(null, "ShopSkinItem", false);
            UnityEventTools.AddPersistentListener(skinItem.gameObject.AddComponent<Button>().onClick, skinItem.OnSkinItemClicked);
            var backgroundItem = Add<ShopBackgroundItem>(null, "ShopBackgroundItem", false);
            UnityEventTools.AddPersistentListener(backgroundItem.gameObject.AddComponent<Button>().onClick, backgroundItem.OnBackgroundItemClicked);

            // Kept inactive until its scroller, drag relays and cell prefab are set, then
            // activated.
            var snakeRoster = scene.SnakeRoster = Add<SnakeRosterController>(shop.transform, "SnakeRoster", false);
            snakeRoster.scroller = Scroller(snakeRoster.transform, false);
            Drags(snakeRoster.scroller, snakeRoster.OnBeginDrag, snakeRoster.OnEndDrag);
            snakeRoster.shopSkinItemPrefab = skinItem;
            snakeRoster.gameObject.SetActive(true);

            var backgroundRoster = scene.BackgroundRoster = Add<BackgroundRosterController>(shop.transform, "BackgroundRoster", false);
            backgroundRoster.scroller = Scroller(backgroundRoster.transform, false);
            Drags(backgroundRoster.scroller, backgroundRoster.OnBeginDrag, backgroundRoster.OnEndDrag);
            backgroundRoster.shopBackgroundItemPrefab = backgroundItem;
            backgroundRoster.gameObject.SetActive(true);

            var snakeRoulette = scene.SnakeRoulette = Add<SnakeRouletteController>(shop.transform, "SnakeRoulette", false);
            // The roulette's scroller loops, unlike a roster's.
            snakeRoulette.scroller = Scroller(snakeRoulette.transform, true);
            snakeRoulette.shopSkinItemPrefab = skinItem;
            // false marks this as the snake roulette for its swipe detector; Roulette also
            // activates it.
            Roulette(snakeRoulette, scene, false, snakeRoulette.OnLockButtonClicked);

            var backgroundRoulette = scene.BackgroundRoulette = Add<BackgroundRouletteController>(shop.transform, "BackgroundRoulette", false);
            backgroundRoulette.scroller = Scroller(backgroundRoulette.transform, true);
            backgroundRoulette.shopBackgroundItemPrefab = backgroundItem;
            Roulette(backgroundRoulette, scene, true, backgroundRoulette.OnLockButtonClicked);

            // The options stack: closed, its buttons hidden under the options button; the picker shut.
            var options = scene.Options = Add<OptionsElement>(start.transform, "Options", false);
            Set(options, "_vibOnSprite", Icon("VibrationOn"));
            Set(options, "_vibOffSprite", Icon("VibrationOff"));
            // The language button prefab is hidden and serves as the template for the picker's
            // entries.
            Get<Button>(options, "_languageButtonPrefab").gameObject.SetActive(false);
            foreach (var field in new[] { "_languageButton", "_restoreButton", "_vibrationButton", "_overlay", "_languagesParent" })
            {
                Get<Component>(options, field).gameObject.SetActive(false);
            }
            // Passing false keeps the content's local layout when it moves under the languages
            // parent.
            Get<RectTransform>(options, "_languagesContent").SetParent(Get<RectTransform>(options, "_languagesParent"), false);
            UnityEventTools.AddPersistentListener(Get<Button>(options, "_optionsButton").onClick, options.OnOptionsButtonClicked);
            UnityEventTools.AddPersistentListener(Get<Button>(options, "_languageButton").onClick, options.OnLanguageButtonClicked);
            UnityEventTools.AddPersistentListener(Get<Button>(options, "_vibrationButton").onClick, options.OnVibrationClicked);
            UnityEventTools.AddPersistentListener(Get<Button>(options, "_restoreButton").onClick, options.OnRestoreButtonClicked);
            // The overlay Image gets a Button, so a click on it goes to
            // OnLanguageBackgroundClicked.
            UnityEventTools.AddPersistentListener(Get<Image>(options, "_overlay").gameObject.AddComponent<Button>().onClick, options.OnLanguageBackgroundClicked);
            options.gameObject.SetActive(true);
        }

        /// <summary>A roulette's swipe area (the swipe counts while its raycast target is on), lock button and win screen; the
        /// shop's close button is the back button it hides while spinning.</summary>
        static void Roulette(MonoBehaviour roulette, Scene scene, bool backgrounds, UnityEngine.Events.UnityAction onLock)
        {
            // Needs scene.YouWonScreen and scene.ShopCloseButton built first.
            Set(roulette, "_youWonScreenController", scene.YouWonScreen);
            Set(roulette, "BackButton", scene.ShopCloseButton.GetComponent<Image>());
            // The lock object gets a Button whose click runs onLock.
            UnityEventTools.AddPersistentListener(Get<Transform>(roulette, "_lockObject").gameObject.AddComponent<Button>().onClick, onLock);
            var swipe = roulette.gameObject.AddComponent<SwipeDetection>();
            // Tells the swipe detector which roulette it drives: true for backgrounds, false for
            // snakes.
            swipe.backgroundRoulette = backgrounds;
            swipe.raycastTarget = Get<Image>(roulette, "_raycastTarget");
            roulette.gameObject.SetActive(true);
        }

        /// <summary>A horizontal scroller with a 600 x 150 viewport and its content; a roulette's loops and snaps.</summary>
        static EnhancedScroller Scroller(Transform parent, bool roulette)
        {
            // The 600 x 150 overload builds the viewport and content. Rosters get roulette false,
            // so only the roulettes loop, though every scroller snaps.
            var scroller = Scroller(parent, new Vector2(600, 150));
            scroller.scrollDirection = EnhancedScroller.ScrollDirectionEnum.Horizontal;
            scroller.snapping = true;
            scroller.Loop = roulette;
            return scroller;
        }

        static Button NewButton(Transform parent, string name, UnityEngine.Events.UnityAction onClick = null)
        {
            // Each button also gets an Image on its object.
            var button = Add<Button>(parent, name);
            button.gameObject.AddComponent<Image>();
            // Without onClick no listener is added; the game mode buttons add their own int
            // listener afterwards.
            if (onClick != null) UnityEventTools.AddPersistentListener(button.onClick, onClick);
            return button;
        }

        /// <summary>The scroller's EventTrigger: its drags go on to the roster's handlers.</summary>
        static void Drags(EnhancedScroller scroller, UnityEngine.Events.UnityAction<BaseEventData> onBeginDrag, UnityEngine.Events.UnityAction<BaseEventData> onEndDrag)
        {
            var trigger = scroller.gameObject.AddComponent<EventTrigger>();
            // Each pair becomes one EventTrigger entry: BeginDrag to onBeginDrag and EndDrag to
            // onEndDrag.
            foreach (var (id, call) in new[] { (EventTriggerType.BeginDrag, onBeginDrag), (EventTriggerType.EndDrag, onEndDrag) })
            {
                var entry = new EventTrigger.Entry { eventID = id };
                UnityEventTools.AddPersistentListener(entry.callback, call);
                trigger.triggers.Add(entry);
            }
        }

        static Sprite Icon(string name)
        {
            // Makes a 1 x 1 texture and a sprite over all of it, pivoted at the centre. Both the
            // texture and the sprite carry the given name.
            var sprite = UnityEngine.Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
