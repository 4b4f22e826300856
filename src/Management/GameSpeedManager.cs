/*
 * Speeds up the player at fixed intervals by calling PlayerController.IncreaseSpeed every
 * timeInterval seconds.
 */
using UnityEngine;
using Code.Gameplay.Player;

namespace Code.Gameplay.Management
{
    public class GameSpeedManager : MonoBehaviour
    {
        [SerializeField] private PlayerController playerController;
        [SerializeField] private float speedMultiplier = 1.2f;
        [SerializeField] private float timeInterval = 10f;
        
        private float _timer = 0f;

        private void Update()
        {
            _timer += Time.deltaTime;

            if (_timer >= timeInterval)
            {
                AccelerateGame();
                // Resetting to zero drops the overshoot from the frame that crossed the interval,
                // so speed-ups come at least timeInterval apart.
                _timer = 0f;
            }
        }

        private void AccelerateGame()
        {
            if (playerController)
                playerController.IncreaseSpeed(speedMultiplier);
        }
    }
}
