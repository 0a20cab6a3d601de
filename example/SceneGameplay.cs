// The host's part: the playing field - the game loop object, the managers, the camera, the pooled prefabs and their
// factories, the spawner with its grid, the touch stick and the player's snake - wired as the game's scene wires them.
using GameFramework.SimpleGame;
using MovingBlocks;
using SnakeBalls;
using SnakeBalls.PowerUpControllers;
using UniActivation;
using UniButton;
using UniGameMode;
using UniMoney;
using UniSkin;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public partial class Scene
    {
        /// <summary>
        /// The game loop object, added last in BuildGameplay, after the managers, camera, spawner,
        /// snake and menus are all in place.
        /// </summary>
        public GameFramework.Game Game;
        /// <summary>
        /// Holds every manager component. It is inactive only while the SkinManager gets its skins
        /// and is active again before the rest are added, so each later manager wakes as it is
        /// added.
        /// </summary>
        public GameObject Managers;
        public SkinSelector SkinSelector;
        public Skin DefaultSkin;
        /// <summary>
        /// Its three children Classic, Versus and Color sit at indices 0, 1 and 2; the shop's mode
        /// buttons select by these indices.
        /// </summary>
        public GameModeManager GameModes;
        public Camera Camera;
        public SnakeBalls.Spawner Spawner;
        public SnakeBalls.Grid Grid;
        /// <summary>
        /// Marked as the player and handed to BallSnakeManager as its playerSnake.
        /// </summary>
        public BallSnake PlayerSnake;
        /// <summary>
        /// Drives the activator over the Menu, Playing and GameOver children. The shop puts its
        /// start controls under child 0.
        /// </summary>
        public ActivatorController_GameState GameStateMenus;
        /// <summary>Parent of everything the factories hand out.</summary>
        public Transform Track;

        /// <summary>
        /// Needs scene.Canvas already set. It must run before BuildShop, which reads GameStateMenus
        /// and GameModes. Inside, the default skin precedes the SkinSelector, the camera precedes
        /// the spawner, and Track precedes the factories that parent under it.
        /// </summary>
        static partial void BuildGameplay(Scene scene)
        {
            // Skin: the selector's default skin carries the items the balls read.
            var skinObject = new GameObject("DefaultSkin");
            // The skin's items are child objects found by name. "BallSpacingScale" is the name the
            // player snake's applicator is given below.
            scene.DefaultSkin = skinObject.AddComponent<Skin>();
            SkinItem<SkinItem_Color>(skinObject, "Ball").color = Color.white;
            SkinItem<SkinItem_Color>(skinObject, "BallFx").color = Color.white;
            SkinItem<SkinItem_Float>(skinObject, "BallSpacingScale").value = 1;

            // The shop's snake skins (SceneShop.cs) are in the SkinManager before it wakes.
            var managers = scene.Managers = new GameObject("Managers");
            // AddComponent on an inactive object defers Awake, so snakeSkins is assigned first and
            // reactivating the object then wakes the SkinManager with it.
            managers.SetActive(false);
            managers.AddComponent<SkinManager>().snakeSkins = SnakeSkins();
            managers.SetActive(true);
            // This wakes at once on the active object, before the default skin is in its list,
            // which is why SelectSkin is called explicitly after the Add.
            scene.SkinSelector = managers.AddComponent<SkinSelector>();
            scene.SkinSelector.skins.Add(scene.DefaultSkin);
            scene.SkinSelector.SelectSkin();
            managers.AddComponent<MoneyManager>();
            managers.AddComponent<ScoreManager_SnakeBalls>();
            managers.AddComponent<ContinueManager>();
            managers.AddComponent<PlacementManager>();
            managers.AddComponent<BallMovementManager>();
            managers.AddComponent<SpawnManager>();
            managers.AddComponent<BlockColorManager>();
            managers.AddComponent<BallColorManager>();
            // Kept so the player snake can be registered with it once that snake exists.
            var snakeManager = managers.AddComponent<BallSnakeManager>();
            managers.AddComponent<BlockManager>();
            managers.AddComponent<BarManager>();
            managers.AddComponent<BallItemManager>();
            managers.AddComponent<AIManager>();
            // Each power-up manager gets its controller, and both live on the same Managers
            // object.
            managers.AddComponent<FuryManager>().furyOptionController = managers.AddComponent<FuryOptionController>();
            managers.AddComponent<BombManager>().bombController = managers.AddComponent<BombController>();
            managers.AddComponent<SlowManager>().slowController = managers.AddComponent<SlowController>();
            managers.AddComponent<GhostManager>();
            managers.AddComponent<SpecialBlockManager>();

            // Game modes: the first is selected at wake; versus and colour modes are on while their object is.
            var modes = new GameObject("GameModes");
            // Kept inactive until all three modes are in gameModes and carry their mode managers,
            // so GameModeManager wakes with the full list to select the first from.
            modes.SetActive(false);
            scene.GameModes = modes.AddComponent<GameModeManager>();
            // The array order fixes the indices: Classic 0, Versus 1, Color 2.
            foreach (var name in new[] { "Classic", "Versus", "Color" })
            {
                var mode = new GameObject(name);
                mode.transform.SetParent(modes.transform);
                scene.GameModes.gameModes.Add(mode);
            }
            scene.GameModes.gameModes[1].AddComponent<VersusModeManager>();
            scene.GameModes.gameModes[2].AddComponent<ColorModeManager>();
            modes.SetActive(true);

            var cameraObject = new GameObject("Camera");
            // At z -10 the camera, looking along +z by default, sees the field laid out on z 0 in
            // front of it.
            cameraObject.transform.position = new Vector3(0, 0, -10);
            scene.Camera = cameraObject.AddComponent<Camera>();
            scene.Camera.orthographic = true;
            // The adapter is handed the camera directly rather than finding it.
            cameraObject.AddComponent<CameraAdaptSizeToKeepSameWidth>().cameraComponent = scene.Camera;
            cameraObject.AddComponent<CameraFollowController>();

            // Created before BuildFactories because every factory clones into this transform.
            scene.Track = new GameObject("Track").transform;
            BuildFactories(scene.Track);

            var spawnerObject = new GameObject("Spawner");
            spawnerObject.transform.position = new Vector3(0, 10, 0);
            // Grid and Spawner share one object and reference each other. The spawner also needs
            // the camera, which is why the camera is built first.
            scene.Grid = spawnerObject.AddComponent<SnakeBalls.Grid>();
            scene.Spawner = spawnerObject.AddComponent<SnakeBalls.Spawner>();
            scene.Grid.spawner = scene.Spawner;
            scene.Spawner.grid = scene.Grid;
            scene.Spawner.cameraComponent = scene.Camera;

            // The stick reads the first touch anywhere on the screen.
            var stick = new GameObject("GameStick", typeof(RectTransform));
            // Passing false keeps the stick's local layout instead of preserving its world
            // position under the canvas.
            stick.transform.SetParent(scene.Canvas.transform, false);
            // Inactive while wired, so TouchButtonController and GameStick wake with their
            // references already set.
            stick.SetActive(false);
            var touchButton = stick.AddComponent<TouchButtonController>();
            touchButton.controlledButton = stick.AddComponent<TouchButton>();
            stick.AddComponent<GameStick>().touchButtonController = touchButton;
            stick.SetActive(true);

            var snakeObject = new GameObject("PlayerSnake");
            // Inactive until the snake, its input and its controllers reference each other, so
            // none of them wakes half-wired.
            snakeObject.SetActive(false);
            // The input comes first because Snake takes it as an argument. The back-reference to
            // the snake is set once the snake exists.
            var playerInput = snakeObject.AddComponent<Player_Input>();
            scene.PlayerSnake = Snake(snakeObject, playerInput);
            playerInput.ballSnake = scene.PlayerSnake;
            scene.PlayerSnake.player = true;
            // This name must match the "BallSpacingScale" item created on the default skin.
            snakeObject.AddComponent<SkinItemApplicator_BallSpacingScale>().skinItemName = "BallSpacingScale";
            snakeObject.AddComponent<FuryColorController>().snake = scene.PlayerSnake;
            snakeManager.playerSnake = scene.PlayerSnake;
            // Activation wakes BallSnake, Player_Input and the controllers together with every
            // field already assigned.
            snakeObject.SetActive(true);

            // Menus shown by game state: 0 menu, 1 playing, 2 game over.
            var menus = NewActivator(scene.Canvas.transform, "GameStateMenus", "Menu", "Playing", "GameOver");
            // The activator is switched on only after its controller and link are in place.
            scene.GameStateMenus = menus.gameObject.AddComponent<ActivatorController_GameState>();
            scene.GameStateMenus.activator = menus;
            menus.gameObject.SetActive(true);
            // The score and best score, read from the score manager every frame.
            Add<ScoreText>(scene.Canvas.transform, "ScoreText");

            // Added last, as a fresh object, so everything it shares the scene with already exists
            // when it wakes.
            scene.Game = new GameObject("Game").AddComponent<GameFramework.Game>();
        }

        /// <summary>
        /// Creates a child of the skin object, giving the GameObject and skinItemName the same
        /// name. It returns the typed item so the caller can set its colour or value. The shop's
        /// skins use this helper too.
        /// </summary>
        static T SkinItem<T>(GameObject skin, string name) where T : SkinItemBase
        {
            var item = new GameObject(name).AddComponent<T>();
            item.transform.SetParent(skin.transform);
            item.skinItemName = name;
            return item;
        }

        /// <summary>A snake on an inactive object, with its controllers; the caller activates it.</summary>
        static BallSnake Snake(GameObject gameObject, Input_Base input)
        {
            // The fury and boost controllers live on the snake's own object. The input may be the
            // player's or the AI's.
            var snake = gameObject.AddComponent<BallSnake>();
            snake.furyController = gameObject.AddComponent<FuryController>();
            snake.boostController = gameObject.AddComponent<BoostController>();
            snake.input = input;
            return snake;
        }

        /// <summary>
        /// Starts inactive so components added to it do not wake, as with a prefab asset.
        /// Instantiate copies keep that inactive state.
        /// </summary>
        static GameObject Prefab(string name)
        {
            var gameObject = new GameObject(name);
            gameObject.SetActive(false);
            return gameObject;
        }

        /// <summary>The prefabs, inactive as assets are, and the pools that clone them under the track.</summary>
        static void BuildFactories(Transform track)
        {
            var ball = Prefab("Ball").AddComponent<Ball>();
            // The collider is a CircleCollider2D even though the field is called sphereCollider.
            // Ball_Collider gets both the ball and that same collider.
            ball.sphereCollider = ball.gameObject.AddComponent<CircleCollider2D>();
            ball.ballImage = Add<Image>(ball.transform, "Image");
            ball.movementController = ball.gameObject.AddComponent<Ball_MovementController>();
            ball.movementController.ball = ball;
            var ballCollider = ball.gameObject.AddComponent<Ball_Collider>();
            ballCollider.ball = ball;
            ballCollider.collider = ball.sphereCollider;

            // The plain block prefab is typed Unknown; the special blocks get their own types
            // further down.
            var block = Block("Block", Models.Enums.BlockTypes.Unknown);

            var bar = Prefab("Bar").AddComponent<Bar>();
            bar.gameObject.AddComponent<CircleCollider2D>();
            // Narrowed to 0.2 on x, full size on y.
            bar.transform.localScale = new Vector3(0.2f, 1, 1);

            var ballItem = Prefab("BallItem").AddComponent<BallItem>();
            // A trigger reports overlaps without pushing the ball physically.
            ballItem.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
            ballItem.gameObject.AddComponent<BallItem_Collider>().ballItem = ballItem;
            ballItem.valueTextComponent = Add<Text>(ballItem.transform, "Value");
            ballItem.BallImage = Add<Image>(ballItem.transform, "Image");
            // The Top child sits 0.5 above the item's centre.
            ballItem.top = new GameObject("Top").transform;
            ballItem.top.SetParent(ballItem.transform);
            ballItem.top.localPosition = new Vector3(0, 0.5f, 0);
            ballItem.skinUser = ballItem.gameObject.AddComponent<SkinUserSimple>();

            var ballFx = Prefab("BallFx").AddComponent<BallFx>();
            ballFx.particleSystemComponent = ballFx.gameObject.AddComponent<ParticleSystem>();
            ballFx.gameObject.AddComponent<ParticleSystemRenderer>();

            var ellipse = Prefab("EllipseHolder").AddComponent<EllipseMovingBlockHolder>();
            // A trigger, like the ball item, so it detects overlap without blocking.
            ellipse.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;

            // Four blocks at right angles on a circle of radius 2 around the holder.
            var circular = Prefab("CircularHolder").AddComponent<CircularMovingBlockHolder>();
            // With i running from 0 to 3, the angles are 0, π/2, π and 3π/2; for example, i = 2
            // gives Angle π, opposite the first block.
            for (int i = 0; i < 4; i++)
            {
                // Cloned from the inactive block prefab, so the copy starts inactive and does not
                // wake while the mover is configured.
                var circularBlock = Object.Instantiate(block);
                circularBlock.transform.SetParent(circular.transform);
                circularBlock.StartValue = 3;
                var mover = circularBlock.gameObject.AddComponent<CircularMovingBlock>();
                mover.block = circularBlock;
                mover.Angle = i * Mathf.PI / 2;
                Set(mover, "radius", 2f);
                // Each mover is registered in the holder's _movingBlocks list, so the holder knows
                // all four.
                Get<System.Collections.Generic.List<CircularMovingBlock>>(circular, "_movingBlocks").Add(mover);
                // This sets only the block's own active flag. It stays inactive in the hierarchy
                // under the inactive holder prefab and wakes when a factory's clone of the holder
                // is activated.
                circularBlock.gameObject.SetActive(true);
            }

            var spawnPoint = Prefab("AISpawnPoint").AddComponent<AISpawnPoint>();
            // This AI spawn point prefab allows spawning at both the top and the bottom.
            spawnPoint.spawnTop = spawnPoint.spawnBottom = true;

            var pointFx = Prefab("PointFx").AddComponent<PointFx>();
            pointFx.movement = pointFx.gameObject.AddComponent<PointFx_Movement>();
            pointFx.valueText = Add<Text>(pointFx.transform, "Value");

            var aiObject = Prefab("AI");
            var ai = aiObject.AddComponent<AI>();
            ai.input = aiObject.AddComponent<AI_Input>();
            // The AI, its AI_Input and its snake share one object, and the snake is driven by that
            // input.
            ai.snake = Snake(aiObject, ai.input);

            // All factories share one active object. Each gets its prefab and its root under track
            // straight after it is added. Field names differ per factory (blockFxsRoot, pointFxs)
            // and are used as they stand.
            var factories = new GameObject("Factories");
            var ballFactory = factories.AddComponent<BallFactory>();
            ballFactory.prefab = ball;
            ballFactory.ballsRoot = track;
            var blockFactory = factories.AddComponent<BlockFactory>();
            blockFactory.prefab = block;
            blockFactory.blocksRoot = track;
            var barFactory = factories.AddComponent<BarFactory>();
            barFactory.prefab = bar;
            barFactory.barsRoot = track;
            var ballItemFactory = factories.AddComponent<BallItemFactory>();
            ballItemFactory.prefab = ballItem;
            ballItemFactory.ballItemsRoot = track;
            var ballFxFactory = factories.AddComponent<BallFxFactory>();
            ballFxFactory.prefab = ballFx;
            ballFxFactory.blockFxsRoot = track;
            var ellipseFactory = factories.AddComponent<EllipseMovingBlockHolderFactory>();
            ellipseFactory.prefab = ellipse;
            ellipseFactory.holdersRoot = track;
            var circularFactory = factories.AddComponent<CircularMovingBlockHolderFactory>();
            circularFactory.prefab = circular;
            circularFactory.holdersRoot = track;
            var spawnPointFactory = factories.AddComponent<AISpawnPointFactory>();
            spawnPointFactory.prefab = spawnPoint;
            spawnPointFactory.aiSpawnPointsRoot = track;
            var pointFxFactory = factories.AddComponent<PointFxFactory>();
            pointFxFactory.prefab = pointFx;
            pointFxFactory.pointFxs = track;
            var aiFactory = factories.AddComponent<AIFactory>();
            aiFactory.prefab = ai;
            aiFactory.aisRoot = track;
            // The special blocks' factories, each with its block prefab of the type it is named after.
            foreach (var type in new[] { typeof(BombBlockFactory), typeof(FuryBlockFactory), typeof(GhostBlockFactory), typeof(SlowBlockFactory), typeof(WinnerBlockFactory), typeof(GameOverBlockFactory) })
            {
                // The name serves both as the prefab's object name and as the BlockTypes member.
                // For example, BombBlockFactory gives "BombBlock" and BlockTypes.BombBlock.
                // Enum.Parse throws if a name has no matching member.
                var name = type.Name.Replace("Factory", "");
                // The factory is known here only as a Component, so its prefab and root are set by
                // field name.
                var factory = factories.AddComponent(type);
                Set(factory, "prefab", Block(name, System.Enum.Parse<Models.Enums.BlockTypes>(name)));
                Set(factory, "blocksRoot", track);
            }
        }

        static Block Block(string name, Models.Enums.BlockTypes type)
        {
            var block = Prefab(name).AddComponent<Block>();
            // The block type is set by field name. Every block gets a radius-1 circle collider and
            // Value and Image children.
            Set(block, "blockType", type);
            block.gameObject.AddComponent<CircleCollider2D>().radius = 1;
            block.valueTextComponent = Add<Text>(block.transform, "Value");
            block.blockImage = Add<Image>(block.transform, "Image");
            return block;
        }
    }
}
