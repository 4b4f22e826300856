/*
 * Builds an endless track ahead of the player from a fixed-size window of tile prefabs. Start lays
 * out the initial tiles, and Update adds one new tile at the front and destroys the oldest
 * whenever the player has moved far enough. Each tile gets a group of two roadside trees and, past
 * the first ten tiles, a chance of an obstacle plus coins or a bonus. Obstacles, coins and bonuses
 * are parented to the newest tile. Tiles and tree groups are kept in two lists that grow and
 * shrink together.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Code.Gameplay.Level
{
    public class LevelBuilder : MonoBehaviour
    {
        [Header("Tile Settings")]
        [SerializeField] private GameObject[] tilePrefabs;
        [SerializeField] private Transform playerTransform;
        [SerializeField] private float tileLength = 6f;
        [SerializeField] private int numberOfTiles = 20;

        [Header("Environment Settings")]
        [SerializeField] private GameObject[] treePrefabs;
        [SerializeField] private float sideOffset = 10f;
        [SerializeField] private float treeRandomSpread = 2f;

        [Header("Obstacles Settings")]
        [SerializeField] private GameObject[] lowObstacles;
        [SerializeField] private GameObject[] highObstacles;
        [SerializeField] private GameObject[] movingLowObstacles;
        [SerializeField] private GameObject[] movingHighObstacles;
        [SerializeField] private GameObject[] sideObstacles;
        
        [SerializeField] [Range(0, 100)] private int obstacleChance = 40;
        [SerializeField] private float laneDistance = 5f; 

        [Header("Coins Settings")]
        [SerializeField] private GameObject coinPrefab;
        [SerializeField] [Range(0, 100)] private int coinChance = 50;
        
        [Header("Bonus Settings")]
        [SerializeField] private GameObject bonusX2Prefab;
        [SerializeField] [Range(0, 100)] private int bonusChance = 10;
        
        /// <summary>
        /// Distance along transform.forward where the next tile is placed; it grows by tileLength
        /// for every tile spawned.
        /// </summary>
        private float _spawnZ = 0f;
        /// <summary>
        /// Both lists are in spawn order with the oldest at index 0, and each tile adds exactly one
        /// environment group, so DeleteTile can remove index 0 from both together.
        /// </summary>
        private readonly List<GameObject> _activeTiles = new();
        private readonly List<GameObject> _activeEnvironment = new();

        private void Start()
        {
            for (int i = 0; i < numberOfTiles; i++)
            {
                // The first ten tiles always use prefab 0 and carry no items, giving an empty
                // run-up; with 20 tiles, tiles 10 to 19 are random and populated.
                var tileIndex = i < 10 ? 0 : Random.Range(0, tilePrefabs.Length);
                var spawnItems = i >= 10;
                
                SpawnTile(tileIndex, spawnItems);
            }
        }

        private void Update()
        {
            // After Start, _spawnZ minus numberOfTiles * tileLength is the start of the oldest
            // tile; with 20 tiles of 6 this is 0 against a _spawnZ of 120, so recycling begins
            // once the player passes z 35, then 41, 47 and so on, at most one tile per frame.
            if (playerTransform.position.z - 35f > (_spawnZ - numberOfTiles * tileLength))
            {
                // Spawning before deleting keeps _activeTiles non-empty, which the item spawners
                // rely on through _activeTiles[^1].
                SpawnTile(Random.Range(0, tilePrefabs.Length), true);
                DeleteTile();
            }
        }

        private void SpawnTile(int tileIndex, bool spawnItems)
        {
            // The position is transform.forward scaled by _spawnZ, so it ignores the builder's own
            // position.
            var tile = Instantiate(tilePrefabs[tileIndex], transform.forward * _spawnZ, transform.rotation);
            _activeTiles.Add(tile);

            SpawnEnvironment(_spawnZ);

            if (spawnItems)
            {
                // SpawnObstacle returns -2 when it places nothing, a value that matches no lane,
                // so coins are then free to use any lane.
                int obstacleLane = SpawnObstacle(_spawnZ);
                SpawnCoins(_spawnZ, obstacleLane);
            }

            _spawnZ += tileLength;
        }

        private int SpawnObstacle(float zPos)
        {
            // Random.Range(0, 100) yields 0 to 99, and only values above obstacleChance skip, so
            // 40 gives a 41 in 100 chance and 100 always spawns.
            if (Random.Range(0, 100) > obstacleChance)
                return -2;

            // The integer overload excludes 2, giving lanes -1, 0 or 1, which with laneDistance 5
            // puts x at -5, 0 or 5.
            int lanePosition = Random.Range(-1, 2);
            Vector3 spawnPos = new Vector3(lanePosition * laneDistance, 0f, zPos);

            // The five categories are equally likely; an empty category makes GetRandom return
            // null, so nothing spawns, but the lane is still returned and coins still avoid it.
            int type = Random.Range(0, 5);
            GameObject selectedPrefab = type switch
            {
                0 => GetRandom(lowObstacles),
                1 => GetRandom(highObstacles),
                2 => GetRandom(movingLowObstacles),
                3 => GetRandom(movingHighObstacles),
                4 => GetRandom(sideObstacles),
                _ => null
            };

            if (selectedPrefab)
            {
                Transform newObstacle = Instantiate(selectedPrefab, spawnPos, Quaternion.Euler(0f, 180f, 0f)).transform;
                // Parenting to the tile just added means the obstacle is destroyed together with
                // that tile in DeleteTile.
                newObstacle.SetParent(_activeTiles[^1].transform);
            }

            return lanePosition;
        }

        private void SpawnCoins(float zPos, int occupiedLane)
        {
            // Same threshold rule as obstacles: coinChance 50 spawns on 51 of the 100 possible
            // values.
            if (Random.Range(0, 100) > coinChance)
                return;

            int laneForSpawn = Random.Range(-1, 2);
            if (laneForSpawn == occupiedLane)
            {
                // Shifts one lane to the right, wrapping from 1 back to -1, so an occupied lane 1
                // moves the coins to -1.
                laneForSpawn = laneForSpawn + 1 > 1 ? -1 : laneForSpawn + 1;
                if (laneForSpawn == occupiedLane)
                    laneForSpawn = laneForSpawn + 1 > 1 ? -1 : laneForSpawn + 1;
            }
            
            // A bonus replaces the coins for this tile, with a chance of bonusChance in 100
            // (values 0 to bonusChance - 1), and sits at the middle of the tile one unit up.
            if (Random.Range(0, 100) < bonusChance && bonusX2Prefab)
            {
                Vector3 bonusPos = new Vector3(laneForSpawn * laneDistance, 1f, zPos + (tileLength / 2f));
                Transform newBonus = Instantiate(bonusX2Prefab, bonusPos, Quaternion.identity).transform;
                newBonus.SetParent(_activeTiles[^1].transform);
                return;
            }

            if (!coinPrefab)   return;
            // Two coins in the same lane, at the tile start and 2 units further along.
            for (int i = 0; i < 2; i++)
            {
                Vector3 spawnPos = new Vector3(laneForSpawn * laneDistance, 1f, zPos + i * 2f);
                Transform newCoin = Instantiate(coinPrefab, spawnPos, Quaternion.identity).transform;
                newCoin.SetParent(_activeTiles[^1].transform);
            }
        }
        
        /// <summary>
        /// Returns null for an empty array instead of indexing it.
        /// </summary>
        private static GameObject GetRandom(GameObject[] array) => array.Length == 0 ? null : array[Random.Range(0, array.Length)];

        private void SpawnEnvironment(float zPos)
        {
            // The group is parented to the builder rather than to the tile, which is why it is
            // tracked in its own list.
            var newEnvironment = new GameObject("EnvGroup_" + zPos);
            newEnvironment.transform.SetParent(transform);

            CreateTree(-sideOffset, zPos, newEnvironment.transform);
            CreateTree(sideOffset, zPos, newEnvironment.transform);

            _activeEnvironment.Add(newEnvironment);
        }

        private void CreateTree(float xOffset, float zPos, Transform parent)
        {
            // Returning here still leaves SpawnEnvironment adding its empty group, so the two
            // lists keep the same length.
            if (treePrefabs.Length == 0) return;

            // Each tree lands at sideOffset on its side, jittered by up to treeRandomSpread in x
            // and z, with a random yaw.
            Vector3 spawnPos = new Vector3(xOffset + Random.Range(-treeRandomSpread, treeRandomSpread),
                                           0f, zPos + Random.Range(-treeRandomSpread, treeRandomSpread));
            
            GameObject selectedTree = treePrefabs[Random.Range(0, treePrefabs.Length)];

            GameObject newTreeObj = Instantiate(selectedTree, spawnPos, Quaternion.Euler(0f, Random.Range(0, 360), 0f));
            newTreeObj.transform.SetParent(parent);
        }

        private void DeleteTile()
        {
            // Destroying the tile also removes the obstacles, coins and bonuses parented to it.
            Destroy(_activeTiles[0]);
            _activeTiles.RemoveAt(0);

            Destroy(_activeEnvironment[0]);
            _activeEnvironment.RemoveAt(0);
        }
    }
}
