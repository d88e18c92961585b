/*
 * IO-mode bot behaviour that writes movement and fire input into the BotController on each update.
 * It targets the nearest visible living player in chase range, closing in to shoot while ready and
 * fleeing during its post-shot pause. With no target it walks NavMesh paths to random waypoints
 * from GameCore.Waypoints. Obstacle collisions briefly override input with a push along the
 * contact normal, and about once a second the character may be credited with an AddFakeKill.
 */
using UnityEngine;
using UnityEngine.AI;

namespace ThrowIO
{
    public class BotLogicGeneral : BotLogicBase
    {
        public Character targetPlayer;
        /// <summary>
        /// Waypoint the current wander path leads to; getting within 1 unit of it ends the path.
        /// </summary>
        public Transform targetWaypoint;

        /// <summary>
        /// Re-rolled per spawn between 8 and 15 units; a target beyond this is dropped.
        /// </summary>
        private float maxChaseDistance = 10f;

        bool pathFound;
        NavMeshPath path;
        /// <summary>
        /// 100-slot corner buffer filled by GetCornersNonAlloc. pathLength counts its valid
        /// corners, and currentPathPoint is the next one to reach.
        /// </summary>
        Vector3[] pathPoints;
        int pathLength;
        int currentPathPoint;

        /// <summary>
        /// Facing tolerance in degrees for firing, re-rolled per spawn from 5 to 40.
        /// </summary>
        float aimAngle = 5f;

        LayerMask obstacleLayerMask;
        Transform localPlayerTransform;
        /// <summary>
        /// Per-spawn offset added to the flee input, so bots do not all flee along one exact line.
        /// </summary>
        Vector2 steeringBias;

        int obstaclesLayer;
        int playerObstaclesLayer;

        private float updateRandomOffsetTimer = 0f;
        private float hiddenActionsTimer = 0f;
        private float updateTargetTimer = 0f;
        private float updateMovementTimer = 0f;
        private float raycastTimer = 0;

        private float shotTimer;
        private float timerAfterShoot = 0;
        private float pauseTimeAfterShoot;

        private Vector3 aimingRandomOffset;

        private float updateRunFromTargetTimer = 0;
        /// <summary>
        /// While positive, chase, flee and wander movement yield to the push set by
        /// CollisionWithObstacle.
        /// </summary>
        private float inputOverrideByCollisionTimer;
        public override void Init(BotController controller)
        {
            base.Init(controller);
            obstacleLayerMask = LayerMask.GetMask("Obstacles");
            path = new NavMeshPath();
            pathPoints = new Vector3[100];

            obstaclesLayer = LayerMask.NameToLayer("Obstacles");
            playerObstaclesLayer = LayerMask.NameToLayer("PlayerObstacles");

            // Post-shot pause, rolled once in Init, during which a bot with a target flees instead
            // of chasing.
            pauseTimeAfterShoot = Random.Range(0.5f, 2.0f);
        }

        public override void onSpawned()
        {
            base.onSpawned();

            pathFound = false;

            maxChaseDistance = Random.Range(8f, 15f);
            aimAngle = Random.Range(5f, 40f);

            // The local player's object must exist when the bot spawns; updateHiddenActions
            // measures distance from it.
            localPlayerTransform = GameCore.Me.transform;

            steeringBias.x = Random.Range(-0.2f, 0.2f);
            steeringBias.y = Random.Range(-0.2f, 0.2f);
        }

        public override void update(float deltaTime)
        {
            base.update(deltaTime);

            updateRandomOffset(deltaTime);
            updateMovement(deltaTime);
            updateHiddenActions(deltaTime);
        }

        private void updateRandomOffset(float deltaTime)
        {
            updateRandomOffsetTimer -= deltaTime;
            if (updateRandomOffsetTimer <= 0)
            {
                updateRandomOffsetTimer = Random.Range(0f, 1f);
                aimingRandomOffset = new Vector3(Random.Range(-2f, 2f), 0f, Random.Range(-2f, 2f));
            }
        }

        /// <summary>
        /// Each time more than a second has built up, there is a one-in-four roll, since
        /// Random.Range(0, 4) excludes 4. On a hit, AddFakeKill is called only if
        /// CheckPlanarDistance to the local player at 25 units fails.
        /// </summary>
        private void updateHiddenActions(float deltaTime)
        {
            hiddenActionsTimer += deltaTime;
            
            if (hiddenActionsTimer > 1f)
            {
                hiddenActionsTimer = 0;

                if (Random.Range(0, 4) == 0)
                {
                    if (!Utils.CheckPlanarDistance(t.position, localPlayerTransform.position, 25f))
                    {
                        character.AddFakeKill();
                    }
                }
            }
        }

        /// <summary>
        /// Runs at most every 0.2 seconds. A kept target must be alive, within maxChaseDistance and
        /// unobstructed, and its distance is the bar others must beat. Example: chase distance 12,
        /// target at 10 and a clear player at 6, so the target switches.
        /// </summary>
        private void updateTargetPlayer(float deltaTime)
        {
            updateTargetTimer += deltaTime;
            if (updateTargetTimer < 0.2f)
                return;

            updateTargetTimer = 0f;

            float minPlayerDistance = 9999f;

            if (targetPlayer != null && targetPlayer.isDead)
            {
                targetPlayer = null;
            }

            if (targetPlayer != null)
            {
                minPlayerDistance = Utils.GetPlanarDistance(t.position, targetPlayer.t.position);
            }

            if (minPlayerDistance > maxChaseDistance)
            {
                targetPlayer = null;
            }

            if (targetPlayer != null && hasObstaclesBetween(targetPlayer.transform.position))
            {
                targetPlayer = null;
                minPlayerDistance = 9999f;
            }

            for (int i = 0; i < GameCore.PlayersInRoom.Count; i++)
            {
                var tempPlayer = GameCore.PlayersInRoom[i];

                if (tempPlayer == character)
                    continue;

                if (tempPlayer.isDead)
                    continue;

                float tempDistance = Utils.GetPlanarDistance(t.position, tempPlayer.t.position);

                if (tempDistance < minPlayerDistance && tempDistance < maxChaseDistance && !hasObstaclesBetween(tempPlayer.t.position))
                {
                    minPlayerDistance = tempDistance;
                    targetPlayer = GameCore.PlayersInRoom[i];
                }
            }
        }

        /// <summary>
        /// Raycast on the Obstacles layer toward the position, limited to the current weapon's
        /// range; triggers are ignored.
        /// </summary>
        private bool hasObstaclesBetween(Vector3 position)
        {
            Ray ray = new Ray();
            ray.origin = t.position;
            ray.direction = position - t.position;

            float rayDistance = character.weapon.chosenSlot.distance;

            return Physics.Raycast(ray, rayDistance, obstacleLayerMask, QueryTriggerInteraction.Ignore);
        }

        private void updateMovement(float deltaTime)
        {
            c.Fire = false;

            if (inputOverrideByCollisionTimer > 0)
                inputOverrideByCollisionTimer -= deltaTime;

            timerAfterShoot += deltaTime;
            // There is no ring check in this mode: targeting runs every update and then decides
            // between chase, flee and wander.
            updateTargetPlayer(deltaTime);

            if (targetPlayer != null)
            {
                if(shotTimer > 0)
                    shotTimer -= deltaTime;

                // && binds before ||. The bot chases when armed and past the post-shot pause, or
                // while a recent shot's shotTimer runs, and flees otherwise. Example: pause 0.8 s,
                // 0.3 s since the shot and shotTimer at 0, so it flees.
                if (character.weapon.chosenSlot.hasWeaponInHands && timerAfterShoot > pauseTimeAfterShoot || shotTimer > 0)
                {
                    chaseTarget();
                }
                else
                {
                    runFromTarget(deltaTime);
                }
            }
            else
            {
                randomMove();
            }
        }

        private void chaseTarget()
        {
            if(inputOverrideByCollisionTimer > 0)
                return;

            // The aim point is the target plus the jitter from updateRandomOffset, and the same
            // direction drives both Move and the facing test.
            Vector3 dir = targetPlayer.t.position + aimingRandomOffset - t.position;
            dir.Normalize();
            // Move is in the forwardDirection frame: x is sideways and y forward, from the local
            // z.
            Vector3 localDirection = character.forwardDirection.InverseTransformDirection(dir);
            localDirection.Normalize();

            c.Move.x = localDirection.x;
            c.Move.y = localDirection.z;

            Quaternion targetRotation = Quaternion.LookRotation(dir);
            Quaternion currentRotation = Quaternion.LookRotation(t.forward);

            float rotationDifference = Quaternion.Angle(targetRotation, currentRotation);

            // Fires only when armed, within 85% of weapon range and facing within aimAngle. A shot
            // sets a 0.1 to 0.3 second shotTimer that keeps the bot chasing, and it restarts the
            // pause.
            if (character.weapon.chosenSlot.hasWeaponInHands && Utils.CheckPlanarDistance(t.position, targetPlayer.t.position, character.weapon.chosenSlot.distance*0.85f) && rotationDifference < aimAngle)
            {
                c.Fire = true;
                shotTimer = Random.Range(0.1f, 0.3f);
                timerAfterShoot = 0;
            }

            // A zero flee timer makes the first fleeing frame choose a direction at once.
            updateRunFromTargetTimer = 0;
        }

        private void runFromTarget(float deltaTime)
        {
            updateRunFromTargetTimer -= deltaTime;
            if(inputOverrideByCollisionTimer > 0)
                return;

            if (updateRunFromTargetTimer <= 0)
            {
                // The flee direction points directly away from the target and is held 0.5 to 2
                // seconds; Move keeps its last value between refreshes.
                updateRunFromTargetTimer = Random.Range(0.5f, 2f);
                Vector3 dir = t.position - targetPlayer.t.position;
                dir.Normalize();
                Vector3 localDirection = character.forwardDirection.InverseTransformDirection(dir);
                localDirection.Normalize();

                c.Move.x = localDirection.x;
                c.Move.y = localDirection.z;

                //add random steering
                c.Move = c.Move + steeringBias;
            }
        }

        private void randomMove()
        {
            if(inputOverrideByCollisionTimer > 0)
                return;

            // Move is cleared first, so the bot stands still on frames where it plans a path or
            // has just reached a corner.
            c.Move = Vector2.zero;

            if (pathFound && targetWaypoint != null && Utils.CheckPlanarDistance(t.position, targetWaypoint.position, 1f))
            {
                pathFound = false;
            }

            if (!pathFound)
            {
                // A new random waypoint is drawn whenever a path ends or fails. On failure the bot
                // idles this frame and draws again next frame.
                targetWaypoint = GameCore.Waypoints.GetRandomPoint();
                pathFound = NavMesh.CalculatePath(t.position, targetWaypoint.position, NavMesh.AllAreas, path);
                if (pathFound)
                {
                    pathLength = path.GetCornersNonAlloc(pathPoints);
                    currentPathPoint = 0;
                }
            }
            else
            {
                Vector3 destination = t.position;
                bool needToContinue = false;

                if (currentPathPoint < pathLength)
                {
                    needToContinue = true;
                    destination = pathPoints[currentPathPoint];

                    // A corner within 0.5 units counts as reached, and the bot idles that frame.
                    if (Utils.CheckPlanarDistance(t.position, destination, 0.5f))
                    {
                        currentPathPoint++;
                        needToContinue = false;
                    }
                }
                else
                {
                    // A path that ends short of the waypoint is dropped at its last corner, so
                    // a new waypoint is drawn.
                    pathFound = false;
                }

                if (needToContinue)
                {
                    Vector3 dir = destination - t.position;
                    dir.Normalize();
                    Vector3 localDirection = character.forwardDirection.InverseTransformDirection(dir);
                    localDirection.Normalize();

                    c.Move.x = localDirection.x;
                    c.Move.y = localDirection.z;
                }
            }
        }
        
        /// <summary>
        /// Obstacle-layer contacts push Move along the first contact normal, in the character's
        /// frame, for 0.2 to 0.8 seconds; other layers are ignored.
        /// </summary>
        public override void CollisionWithObstacle(Collision collision)
        {
            base.CollisionWithObstacle(collision);
            if (collision.gameObject.layer == obstaclesLayer || collision.gameObject.layer == playerObstaclesLayer)
            {
                if (collision.contacts != null && collision.contacts.Length != 0)
                {
                    var normal = collision.contacts[0].normal;
                    Vector3 localDirection = character.forwardDirection.InverseTransformDirection(normal);
                    localDirection.Normalize();

                    c.Move.x = localDirection.x;
                    c.Move.y = localDirection.z;

                    inputOverrideByCollisionTimer = Random.Range(0.2f, 0.8f);
                }
            }
        }
    }
}
