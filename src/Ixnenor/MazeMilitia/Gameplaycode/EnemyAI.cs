/*
 * Drives an enemy through three states that Update chooses each frame. It shoots when EnemySight
 * reports the player in sight and that player's health is above zero. It chases the last sighting
 * while that differs from the reset position. Otherwise it patrols between random children of the
 * enemy manager's waypoint root. Sight, last sighting and target health live on EnemySight and are
 * read here every frame; chasing resets the sighting after chaseWaitTime seconds out of view,
 * which sends the enemy back to patrol.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    [RequireComponent(typeof(NavMeshAgent))]
    public class EnemyAI : MonoBehaviour
    {
        public delegate void EnemyKilled();

        public static EnemyKilled enemyKilled;

        public Vector3 navmeshTarget;
        public Transform wayPoints;
        public float patrolSpeed = 2f;
        public float chaseSpeed = 5f;
        public float chaseWaitTime = 5f;
        public float patrolWaitTime = 1f;
        public BasicLauncherWeapon gun;
        public EnemySight _enemySight;

        private NavMeshAgent _navMeshAgent;
        private float _chaseTimer;
        private float _patrolTimer;
        private int _wayPointIndex;
        private PlayerHealth _playerHealth;

        private List<Transform> _patrolWayPoints = new List<Transform>();

        /// <summary>
        /// Setting either speed property also applies it to the NavMeshAgent at once, so neither
        /// may be set before Awake has cached the agent.
        /// </summary>
        public float ChaseSpeed
        {
            get { return chaseSpeed; }
            set
            {
                chaseSpeed = value;
                _navMeshAgent.speed = chaseSpeed;
            }
        }

        public float PatrolSpeed
        {
            get { return patrolSpeed; }
            set
            {
                patrolSpeed = value;
                _navMeshAgent.speed = patrolSpeed;
            }
        }

        public static void OnEnemyKilled()
        {
            if (enemyKilled == null) return;
            enemyKilled();
        }

        private void Shooting()
        {
            // Turns 4 × deltaTime of the way toward the last sighting (about 0.067 at 60 fps),
            // then calls the gun's Fire on every frame spent in this state.
            RotateTowardsPlayer(Time.deltaTime * 4); //shootingRotateSpeed
            gun.Fire();
        }

        private void Chasing()
        {
            // Sets the agent's destination again every frame so it follows updates that
            // EnemySight's trigger callbacks make.
            _navMeshAgent.destination = _enemySight.personalLastSighting;
            if (!_enemySight.playerInSight)
            {
                // Time out of sight accumulates; with chaseWaitTime 5 at 60 fps, about 300 frames
                // pass before the sighting is reset, and Update then switches to Patrolling.
                _chaseTimer += Time.deltaTime;
                if (_chaseTimer >= chaseWaitTime)
                {
                    _enemySight.personalLastSighting = _enemySight.resetLastSightingPosition;
                    _chaseTimer = 0f;
                }

                // Once the agent has arrived and the player is still inside the detector trigger,
                // the enemy turns slowly toward the last sighting instead of standing idle.
                if (_enemySight.playerInRange && _navMeshAgent.remainingDistance <= _navMeshAgent.stoppingDistance)
                {
                    RotateTowardsPlayer(Time.deltaTime * 2);
                }
            }
            else
            {
                _chaseTimer = 0f;
            }
        }

        private void RotateTowardsPlayer(float lerpSpeed)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation,
                Quaternion.LookRotation(_enemySight.personalLastSighting - transform.position), lerpSpeed);
        }

        private void Patrolling()
        {
            // Wait time counts only while no sighting is pending and the agent is within stopping
            // distance; any other frame resets the timer, so the wait must be unbroken.
            if ((_enemySight.personalLastSighting == _enemySight.resetLastSightingPosition) &&
                (_navMeshAgent.remainingDistance < _navMeshAgent.stoppingDistance))
            {
                _patrolTimer += Time.deltaTime;
                if (_patrolTimer >= patrolWaitTime)
                {
                    // Any waypoint can be picked, including the current one; the integer
                    // Random.Range excludes its upper bound.
                    _wayPointIndex = Random.Range(0, _patrolWayPoints.Count);
                    _navMeshAgent.SetDestination(_patrolWayPoints[_wayPointIndex].position);
                    navmeshTarget = _navMeshAgent.destination;
                    _patrolTimer = 0;
                }
            }
            else
            {
                _patrolTimer = 0;
            }
        }

        private void Awake()
        {
            _navMeshAgent = GetComponent<NavMeshAgent>();
            // Replaces any inspector value with the EnemySight on the same GameObject, so both
            // components must share it.
            _enemySight = GetComponent<EnemySight>();
        }

        private void Start()
        {
            // Waypoints come from the EnemyManager singleton's root; an empty root makes the index
            // access below throw.
            wayPoints = Singleton<EnemyManager>.Instance.wayPoints;
            for (int i = 0; i < wayPoints.childCount; i++)
            {
                _patrolWayPoints.Add(wayPoints.GetChild(i));
            }
            _wayPointIndex = Random.Range(0, _patrolWayPoints.Count);
            _navMeshAgent.destination = _patrolWayPoints[_wayPointIndex].position;
        }

        private void Update()
        {
            // Checking health stops shooting at a target already at zero; that frame falls through
            // to chasing or patrolling.
            if (_enemySight.playerInSight && _enemySight.playerHealth != null && _enemySight.playerHealth.Health > 0)
            {
                Shooting();
            }
            else if (_enemySight.personalLastSighting != _enemySight.resetLastSightingPosition)
            {
                Chasing(); //chase last position which i have seen
            }
            else
            {
                Patrolling();
            }
        }
    }
}
