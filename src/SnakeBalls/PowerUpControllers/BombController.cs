/*
 * Launching a bomb notifies BombManager first, then raises the static OnBombStart event for any
 * subscribers.
 */
using GameFramework;
using System;

namespace SnakeBalls.PowerUpControllers
{
    public class BombController : GameBehaviour
    {
        public static event Action OnBombStart;
        public void Bomb()
        {
            BombManager.Instance.NotifyBombLaunch();
            
            OnBombStart?.Invoke();

        }
    }
}
