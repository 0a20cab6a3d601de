/*
 * Stores each named currency as a PlayerPrefs int under Money_ plus the name, and spends balls
 * whenever a snake or background roulette reports a paid price. The events are static, so Awake
 * subscribes and OnDestroy must unsubscribe, or a destroyed manager would keep being called.
 */
using UnityEngine;
using Views.PanelViews.ShopPanelView;

namespace UniMoney
{
    /// <summary>
    /// Named currencies (e.g. "Ball") kept in PlayerPrefs. A roulette price paid is spent in
    /// "Ball", the roulettes' currency.
    /// </summary>
    [AddComponentMenu("UniMoney/MoneyManager")]
    public class MoneyManager : MonoBehaviour
    {
        static MoneyManager instance;
        public static MoneyManager Instance
        {
            get
            {
                return instance;
            }
        }

        void Awake()
        {
            // No duplicate check: the last to wake becomes Instance, and every live MoneyManager
            // subscribes, each spending once per payment.
            instance = this;
            SnakeRouletteController.SnakeRoulettePricePaid += SpendBalls;
            BackgroundRouletteController.BackgroundRoulettePricePaid += SpendBalls;
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
            SnakeRouletteController.SnakeRoulettePricePaid -= SpendBalls;
            BackgroundRouletteController.BackgroundRoulettePricePaid -= SpendBalls;
        }

        public int GetMoney(string moneyName)
        {
            return PlayerPrefs.GetInt("Money_" + moneyName, 0);
        }

        public void AddMoney(string moneyName, int amount)
        {
            // Read, add and write back with no lower bound: 5 balls less a price of 8 leaves -3.
            PlayerPrefs.SetInt("Money_" + moneyName, GetMoney(moneyName) + amount);
        }

        void SpendBalls(int price)
        {
            AddMoney("Ball", -price);
        }
    }
}
