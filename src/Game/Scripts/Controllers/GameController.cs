using Dranolio.Controllers;
using Dranolio.Plugins.PanNavigation;
using Dranolio.Plugins.PanNavigation.Models;
using Dranolio.Plugins.Utility;
using UnityEngine;

namespace Game.Scripts.Controllers
{
    /// <summary>
    /// The game's root controller: the base starts the framework services; this adds the static
    /// access, the main menu, the first deeplink check and the back key.
    /// </summary>
    public class GameController : GameBaseController
    {
        public static GameController Instance { get; private set; }

        protected override void Awake()
        {
            Instance = this;
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
            Nav.Panel.Open(ContentTypes.MainMenuPanel);

            // The deeplink check ends in PanGm.Initialize (through the analytics controller), and
            // the start waits for that, so the first check runs here, once online, after the
            // base has started the analytics controller that listens for its result.
            InternetConnectionController.DoAfterConnectionAvailable(Singleton<DeeplinkController>.Instance.CheckForDeeplink);
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Nav.HandleEscapeButton();
            }
        }
    }
}
