// The host's part: the challenges - the ChallengeManager and its goal checker, one challenge skin per goal (under
// SkinSelectors), the "Challenges" shop with the challenge list (EnhancedScroller), its close button and the icon grid
// that scrolls to the first challenge not yet completed, the result and in-progress activators of the playing HUD and
// the leave button.
using System.Collections.Generic;
using GameFramework.SimpleGame;
using GameFramework.SimpleGame.Skin;
using SnakeBalls;
using UniActivation;
using UniSkin;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using Views.PanelViews.ChallengePanelView;
using Views.PanelViews.ChallengePanelView.ChallengeItems;

namespace Example
{
    public partial class Scene
    {
        public ChallengeManager ChallengeManager;
        public ShopManager ShopManager;
        /// <summary>The menu's button that opens the challenge list.</summary>
        public Button ChallengesButton;
        /// <summary>The challenge list's button that closes it.</summary>
        public Button ChallengesCloseButton;
        /// <summary>The shop ChallengeManager opens and closes by name.</summary>
        public GameObject ChallengesShop;
        public ChallengeScreenController ChallengeScreen;
        /// <summary>The challenge skins by goal name (Score, ScoreXInYTime, BreakBlock, ...), in list order.</summary>
        public Dictionary<string, Skin> ChallengeSkins = new Dictionary<string, Skin>();
        public SkinSelectorsSpawner ChallengeIcons;
        public InitializeScrollViewToSeeFirstUncompletedChallengeIcon ChallengeIconsScroll;
        /// <summary>0 nothing, 1 success, 2 failure.</summary>
        public Activator ChallengeResult;
        /// <summary>0 plain game, 1 custom challenge (mission text and leave button).</summary>
        public Activator ChallengeInProgress;
        public Text ChallengeMissionText;
        public LeaveChallengesButton LeaveChallengesButton;

        static partial void BuildChallenges(Scene scene)
        {
            // The plain game's skin has the best-score goal, which never completes.
            SkinItem<SkinItem_ChallengeGoal_BestScore>(scene.DefaultSkin.gameObject, "ChallengeGoal");

            var manager = new GameObject("ChallengeManager");
            manager.SetActive(false);
            scene.ChallengeManager = manager.AddComponent<ChallengeManager>();
            scene.ChallengeManager.gameState = scene.GameStateMenus;
            scene.ChallengeManager.spawner = scene.Spawner;
            scene.ChallengeManager.noChallengeSelector = scene.SkinSelector;
            var checker = manager.AddComponent<SkinItemApplicator_ChallengeCompletionChecker>();
            checker.skinItemName = "ChallengeGoal";
            checker.challengeManager = scene.ChallengeManager;
            manager.SetActive(true);

            // The shop, inactive until opened, with the challenge list; the cell prefab, a button, is inactive as assets are.
            var shop = scene.ChallengesShop = new GameObject("Challenges", typeof(RectTransform));
            shop.transform.SetParent(scene.Canvas.transform, false);
            shop.SetActive(false);
            scene.ShopManager = new GameObject("ShopManager").AddComponent<ShopManager>();
            scene.ShopManager.shops.Add(shop);
            scene.ChallengesButton = NewButton(scene.GameStateMenus.transform.GetChild(0), "ChallengesButton");
            UnityEventTools.AddStringPersistentListener(scene.ChallengesButton.onClick, scene.ShopManager.OpenShop, "Challenges");
            scene.ChallengesCloseButton = NewButton(shop.transform, "CloseButton");
            UnityEventTools.AddStringPersistentListener(scene.ChallengesCloseButton.onClick, scene.ShopManager.CloseShop, "Challenges");

            var cell = new GameObject("ChallengeItem", typeof(RectTransform));
            cell.SetActive(false);
            var item = cell.AddComponent<ChallengeItem>();
            item.cellIdentifier = "ChallengeItem";
            item.ChallengeSkinSelector = cell.AddComponent<SkinSelector>();
            item.ChallengeSkinSelector.skins.AddRange(new Skin[] { scene.DefaultSkin, null, null });
            cell.AddComponent<ChallengeIconCompletion>();
            UnityEventTools.AddPersistentListener(cell.AddComponent<Button>().onClick, item.OnStartButtonClicked);
            Fill(item);

            var screen = scene.ChallengeScreen = shop.AddComponent<ChallengeScreenController>();
            screen.Scroller = Scroller(shop.transform, new Vector2(600, 1000));
            screen.ChallengeItemPrefab = item;

            // One challenge skin per goal, each with its ChallengeData in the list.
            var skins = new GameObject("SkinSelectors").transform;
            Challenge<SkinItem_ChallengeGoal_Score>(scene, skins, new Color32(255, 200, 0, 255), goal => goal.score = 50);
            Challenge<SkinItem_ChallengeGoal_ScoreXInYTime>(scene, skins, new Color32(255, 120, 0, 255), goal => { goal.score = 100; goal.time = 60; });
            Challenge<SkinItem_ChallengeGoal_BreakBlock>(scene, skins, new Color32(255, 60, 60, 255), goal => { goal.blockValue = 20; goal.blockCount = 3; });
            Challenge<SkinItem_ChallengeGoal_DieQuick>(scene, skins, new Color32(200, 0, 120, 255), goal => goal.time = 20);
            Challenge<SkinItem_ChallengeGoal_GoTheDistance>(scene, skins, new Color32(120, 0, 200, 255), goal => goal.distance = 200);
            Challenge<SkinItem_ChallengeGoal_SnakeLength>(scene, skins, new Color32(0, 120, 255, 255), goal => goal.snakeLength = 30);
            Challenge<SkinItem_ChallengeGoal_SurviveDuringXTime>(scene, skins, new Color32(0, 200, 200, 255), goal => goal.time = 60);
            var travel = Challenge<SkinItem_ChallengeGoal_TravelXInYTime>(scene, skins, new Color32(0, 200, 60, 255), goal => { goal.distance = 150; goal.time = 45; });
            // The travel challenge speeds the snake up (6 to 12, twice the speed) and says so under its mission.
            SkinItem<SkinItem_EBallSpeedMode>(travel.gameObject, "BallSpeedMode").mode = EBallSpeedMode.Accelerate;
            var factor = SkinItem<SkinItem_Int>(travel.gameObject, "SpeedFactor");
            factor.value = 2;
            var modifiers = travel.gameObject.AddComponent<ChallengeLocalisedMissionTextModifiers>();
            modifiers.modifiers = new List<ChallengeLocalisedMissionTextModifiers.MissionTextModifier>
            {
                new ChallengeLocalisedMissionTextModifiers.MissionTextModifier { localisationId = "Challenge_Modifier_Accelerate", skinItems = new List<SkinItemBase> { factor } }
            };
            travel.GetComponent<SkinItem_ChallengeGoalBase>().modifiers = modifiers;

            // The icon grid: one selector per challenge skin in slot 2, laid out downwards 150 apart.
            var icon = new GameObject("ChallengeIcon", typeof(RectTransform));
            icon.SetActive(false);
            icon.AddComponent<SkinSelector>().skins.AddRange(new Skin[] { scene.DefaultSkin, null, null });
            icon.AddComponent<ChallengeIconCompletion>();
            // Spawned and laid out before going under the closed shop, as the scene holds them.
            var iconsObject = new GameObject("ChallengeIcons", typeof(RectTransform));
            var iconsRect = iconsObject.AddComponent<ScrollRect>();
            var iconsContent = new GameObject("Content", typeof(RectTransform));
            iconsContent.transform.SetParent(iconsObject.transform, false);
            iconsContent.SetActive(false);
            iconsRect.content = (RectTransform)iconsContent.transform;
            scene.ChallengeIcons = iconsContent.AddComponent<SkinSelectorsSpawner>();
            scene.ChallengeIcons.skinSelectorPrefab = icon.GetComponent<SkinSelector>();
            scene.ChallengeIcons.skins = new List<Skin>(scene.ChallengeSkins.Values);
            iconsContent.SetActive(true);
            for (var i = 0; i < scene.ChallengeIcons.SkinSelectors.Count; i++)
            {
                scene.ChallengeIcons.SkinSelectors[i].transform.localPosition = new Vector3(0, -150 * i, 0);
            }
            iconsObject.transform.SetParent(shop.transform, false);
            scene.ChallengeIconsScroll = iconsObject.AddComponent<InitializeScrollViewToSeeFirstUncompletedChallengeIcon>();
            scene.ChallengeIconsScroll.scrollRect = iconsRect;
            scene.ChallengeIconsScroll.skinSelectorsSpanwer = scene.ChallengeIcons;

            // The playing HUD (state 1): the result of a challenge, and the mission with a leave button while one runs.
            // Awoken once while shown, so they listen from the start, then hidden until play.
            var playing = scene.GameStateMenus.transform.GetChild(1).gameObject;
            playing.SetActive(true);
            scene.ChallengeResult = NewActivator(playing.transform, "ChallengeResult", "None", "Success", "Failed");
            scene.ChallengeResult.gameObject.AddComponent<ChallengeSuccessActivator>().activator = scene.ChallengeResult;
            scene.ChallengeResult.gameObject.SetActive(true);
            scene.ChallengeInProgress = NewActivator(playing.transform, "ChallengeInProgress", "PlainGame", "CustomChallenge");
            scene.ChallengeInProgress.gameObject.AddComponent<CustomChallengeInProgressActivator>().activator = scene.ChallengeInProgress;
            scene.ChallengeInProgress.gameObject.SetActive(true);
            var custom = scene.ChallengeInProgress.transform.GetChild(1);
            var mission = new GameObject("MissionText", typeof(RectTransform));
            mission.transform.SetParent(custom, false);
            scene.ChallengeMissionText = mission.AddComponent<Text>();
            mission.AddComponent<SkinItemApplicator_ChallengeMissionText>().skinItemName = "ChallengeGoal";
            var leave = new GameObject("LeaveChallengesButton", typeof(RectTransform));
            leave.transform.SetParent(custom, false);
            leave.AddComponent<Image>();
            leave.AddComponent<Button>();
            scene.LeaveChallengesButton = leave.AddComponent<LeaveChallengesButton>();
            playing.SetActive(false);
        }

        /// <summary>
        /// A challenge skin named after its goal: the goal (on the skin's own object, where the list reads it) and the
        /// challenge name; its ChallengeData goes into the list.
        /// </summary>
        static Skin Challenge<TGoal>(Scene scene, Transform parent, Color32 color, System.Action<TGoal> settings) where TGoal : SkinItem_ChallengeGoalBase
        {
            var name = typeof(TGoal).Name.Substring("SkinItem_ChallengeGoal_".Length);
            var skinObject = new GameObject(name);
            skinObject.transform.SetParent(parent);
            var skin = skinObject.AddComponent<Skin>();
            var goal = skinObject.AddComponent<TGoal>();
            goal.skinItemName = "ChallengeGoal";
            settings(goal);
            SkinItem<SkinItem_String>(skinObject, "ChallengeName").text = "Challenge_" + name;
            scene.ChallengeSkins.Add(name, skin);

            var data = ScriptableObject.CreateInstance<ChallengeData>();
            data.name = name;
            Set(data, "_challengeName", name);
            Set(data, "_challengeSettings", skin);
            Set(data, "_challengeColor", color);
            scene.ChallengeScreen.ChallengeDataList.Add(data);
            return skin;
        }
    }
}
