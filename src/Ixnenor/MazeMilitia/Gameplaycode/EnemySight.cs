/*
 * Detects the player through a sphere trigger on the enemy. Entering sets playerInRange. Staying
 * records the player's position as personalLastSighting and, when the player is new or has moved,
 * checks the view angle and a raycast to set playerInSight, the target and its health. Leaving
 * clears range, sight and target and deregisters this enemy's AI from the enemy manager.
 * resetLastSightingPosition marks that there is no sighting, and EnemyAI compares against it to
 * choose between chasing and patrolling.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class EnemySight : MonoBehaviour
    {
        #region EnemyDataStructures
        public bool playerInSight;
        public bool playerInRange;
        public Vector3 personalLastSighting;
        [NonSerialized]
        public Vector3 resetLastSightingPosition = Vector3.one*1000f;
        [NonSerialized]
        public Transform targetPlayer;
        public float fieldOfViewAngle = 110f;
        #endregion

        [SerializeField]
        private EnemyAI _ai;
        private GameObject _rejectedtarget;
        private NavMeshAgent _navMeshAgent;
        private SphereCollider _playerDetectorColllider;

        private Vector3 _previousSighting;
        private Vector3 _previousPositionOfTarget;
        public PlayerHealth playerHealth;

        private float _angle;
        private Vector3 _direction = Vector3.zero;
        private RaycastHit _hit;

        public float CalculatePathLength(Vector3 targetPosition)
        {
            // Create a path and set it based on a target position.
            var path = new NavMeshPath();
            // With the agent disabled the path stays empty, so the result is the straight-line
            // distance from the enemy to the target.
            if (_navMeshAgent.enabled)
            { 
                _navMeshAgent.CalculatePath(targetPosition, path);
            }
                

            // Brackets the corners with the enemy's position and the target: from the origin, with
            // corners (0,0,5) and (5,0,5), to (5,0,10), the segments give 5 + 5 + 5 = 15.
            var allWayPoints = new Vector3[path.corners.Length + 2];

            allWayPoints[0] = transform.position;
            allWayPoints[allWayPoints.Length - 1] = targetPosition;

            for (int i = 0; i < path.corners.Length; ++i)
            {
                allWayPoints[i + 1] = path.corners[i];
            }


            float pathLength = 0;
            for (int i = 0; i < allWayPoints.Length - 1; ++i)
            {
                //add the distance between corner i and corner i + 1
                pathLength += Vector3.Distance(allWayPoints[i], allWayPoints[i + 1]);
            }
            return pathLength;
        }

        private void Awake()
        {
            _navMeshAgent = GetComponent<NavMeshAgent>();
            _playerDetectorColllider = GetComponent<SphereCollider>();
            // Both start at the reset position, so a new enemy patrols.
            personalLastSighting = resetLastSightingPosition;
            _previousSighting = resetLastSightingPosition;
        }


        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.tag == "Player")
                playerInRange = true;
        }

        private void OnTriggerStay(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                // The last sighting updates on every frame the player is inside the trigger, even
                // outside the view cone or behind walls, so EnemyAI chases that position whether
                // the player is seen or not.
                personalLastSighting = other.transform.position;
                // The cone and raycast checks are skipped while the player is already seen and has
                // not moved since the last check.
                if (!playerInSight || _previousPositionOfTarget != personalLastSighting)
                {
                    _direction = other.transform.position - transform.position;
                    _angle = Vector3.Angle(_direction, transform.forward);
                    // Half the angle on each side: the default 110 allows up to 55 degrees off
                    // forward.
                    if (_angle < fieldOfViewAngle * 0.5f)
                    {
                        // Cleared first, so a ray that hits something not tagged Player leaves the
                        // player unseen.
                        playerInSight = false;
                        // The ray's length is the detector sphere's radius field.
                        if (Physics.Raycast(transform.position, _direction.normalized, out _hit,
                            _playerDetectorColllider.radius))
                        {
                            if (_hit.collider.CompareTag("Player"))
                            {
                                playerInSight = true;
                                // The first visible player stays the target; a player seen later
                                // does not replace it.
                                if (targetPlayer == null)
                                {
                                    targetPlayer = other.transform;
                                    playerHealth = targetPlayer.GetComponent<PlayerHealth>();
                                }
                            }
                        }
                    }
                    else
                    {
                        // Outside the cone the target and its health are dropped, but the last
                        // sighting already holds the player's position.
                        playerInSight = false;
                        targetPlayer = null;
                        playerHealth = null;
                    }

                    // Saved so that the next frame can skip the checks if the player has not
                    // moved.
                    _previousPositionOfTarget = personalLastSighting;
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                playerInRange = false;
                playerInSight = false;
                if (other.transform == targetPlayer)
                {
                    targetPlayer = null;
                    playerHealth = null;
                }
                // Deregisters for any Player-tagged object that leaves, not only the current
                // target.
                Singleton<EnemyManager>.Instance.DeregisterEnemyWithTargetPlayer(other.GetComponent<PlayerHealth>(),
                    _ai);
            }
        }
    }
}
