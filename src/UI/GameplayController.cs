using UnityEngine;
using Code.Gameplay.Player;

namespace Code.UI
{
    public class GameplayController : MonoBehaviour
    {
        public static GameplayController Instance { get; private set; }

        [SerializeField] private PlayerController playerController;

        private int _coins = 0;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            // Subscribed here rather than in Awake, once the serialized fields are all set.
            playerController.OnPlayerDeath += ShowGameOver;
        }

        /// <summary>
        /// The HUD's plain stand-in is a log line with the new count.
        /// </summary>
        public void AddCoin()
        {
            _coins++;
            Debug.Log("Coins: " + _coins);
        }

        private void ShowGameOver()
        {
            Debug.Log("Game over! Coins: " + _coins);
        }
    }
}
