/*
 * Battle royale bot behaviour that writes movement and fire input into the BotController on each
 * update. When ring.IsNotCloserThan reports the bot is beyond a fraction of the ring, it follows a
 * NavMesh path toward a random point near the ring centre. Otherwise it targets the nearest
 * visible living player in chase range, closing in to shoot or fleeing during its post-shot pause,
 * and wanders along NavMesh paths when nobody qualifies. Obstacle collisions briefly override
 * input with a push along the contact normal.
 */
using UnityEngine;
using UnityEngine.AI;

namespace ThrowIO
{
    public class BotLogicBattleRoyaleGeneral : BotLogicBase
    {
        public Character targetPlayer;

        /// <summary>
        /// Re-rolled per spawn between 6 and 10 units; a target farther away on the ground plane is
        /// dropped.
        /// </summary>
        private float maxChaseDistance = 10f;

        bool pathFound;
        NavMeshPath path;
        /// <summary>
        /// Fixed 100-slot buffer filled by GetCornersNonAlloc. pathLength counts its valid corners,
        /// and currentPathPoint is the next corner to reach.
        /// </summary>
        Vector3[] pathPoints;
        int pathLength;
        int currentPathPoint;

        /// <summary>
        /// Largest angle in degrees between facing and aim direction at which the bot fires;
        /// re-rolled per spawn between 5 and 40.
        /// </summary>
        float aimAngle = 5f;

        LayerMask obstacleLayerMask;
        Transform localPlayerTransform;
        /// <summary>
        /// Fixed per-spawn offset added to Move while fleeing, so bots do not all flee along the
        /// exact line away from their target.
        /// </summary>
        Vector2 steeringBias;

        int obstaclesLayer;
        int playerObstaclesLayer;

        private float updateRandomOffsetTimer = 0f;
        private float updateTargetTimer = 0f;
        private float updateMovementTimer = 0f;
        private float raycastTimer = 0;

        private float shotTimer;
        private float timerAfterShoot = 0;
        private float pauseTimeAfterShoot;

        /// <summary>
        /// isInside becomes false after a frame of running to the ring and makes the next in-ring
        /// frame drop the path. isRunningInside does the reverse, so neither mode reuses the
        /// other's path.
        /// </summary>
        private bool isInside = true;
        private bool isRunningInside = false;

        private NavMeshHit navHit;

        private Vector3 aimingRandomOffset;

        private float updateRunFromTargetTimer = 0;
        /// <summary>
        /// While positive, chase, flee and wander movement leave in place the push set by
        /// CollisionWithObstacle.
        /// </summary>
        private float inputOverrideByCollisionTimer;
        private void OnDrawGizmosSelected()
        {
            if(pathPoints != null)
            {
                int i = 0;
                foreach (var point in pathPoints)
                {
                    if(i == currentPathPoint)
                    {
                        Gizmos.color = Color.red;
                        Gizmos.DrawSphere(point, 0.3f);
                    }
                    else
                    {
                        Gizmos.color = Color.yellow;
                        Gizmos.DrawSphere(point, 0.3f);
                    }

                    i++;
                }
            }
        }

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

            maxChaseDistance = Random.Range(6f, 10f);
            aimAngle = Random.Range(5f, 40f);

            // GameCore.Me is read here, so the local player's object must exist by the time a bot
            // spawns.
            localPlayerTransform = GameCore.Me.transform;

            steeringBias.x = Random.Range(-0.2f, 0.2f);
            steeringBias.y = Random.Range(-0.2f, 0.2f);
        }

        public override void update(float deltaTime)
        {
            base.update(deltaTime);

            // The aim offset is refreshed first, so chaseTarget uses this frame's value.
            updateRandomOffset(deltaTime);
            updateMovement(deltaTime);
        }

        private void updateRandomOffset(float deltaTime)
        {
            updateRandomOffsetTimer -= deltaTime;
            if (updateRandomOffsetTimer <= 0)
            {
                updateRandomOffsetTimer = Random.Range(0f, 1f);
                // The aim point jitters within 2 units on x and z and is renewed every 0 to 1
                // seconds, so chasing bots weave.
                aimingRandomOffset = new Vector3(Random.Range(-2f, 2f), 0f, Random.Range(-2f, 2f));
            }
        }

        /// <summary>
        /// Runs at most every 0.2 seconds. The current target is kept only if alive, within
        /// maxChaseDistance and unobstructed, and its distance becomes the bar any other player
        /// must beat. Example: target at 7 units with chase distance 8 and another clear player at
        /// 5, so the scan switches to the closer one.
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
        /// Checks the Obstacles layer along the line to the position, up to the current weapon's
        /// range; trigger colliders are ignored.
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

            var ringRadius = GameModeBattleRoyale.ring.radius;
            // Fraction handed to IsNotCloserThan. Radius 100 gives 1 - 0.5 = 0.5, clamped up to
            // 0.7; radius 250 gives 0.8; from radius 500 on it stays at 0.9.
            float edgeFraction = Mathf.Clamp(1f - 50f / ringRadius, 0.7f, 0.9f);
            
            if (GameModeBattleRoyale.ring.IsNotCloserThan(t, edgeFraction))
            {
                // Heading for the ring cancels any collision push in progress.
                inputOverrideByCollisionTimer = 0f;
                runInsideRing();
                isRunningInside = true;
            }
            else
            {
                // Drops the ring path on return from ring running, so wandering draws a fresh
                // destination.
                if (!isInside)
                    resetPath();

                isInside = true;
                updateTargetPlayer(deltaTime);
                
                if (targetPlayer != null)
                {
                    if (shotTimer > 0)
                        shotTimer -= deltaTime;

                    // && binds tighter than ||. The bot chases when armed and past its post-shot
                    // pause, or while a recent shot's shotTimer still runs, and flees otherwise.
                    // Example: with a pause of 1.2 s, 0.5 s since the shot and shotTimer expired,
                    // it flees.
                    if (character.weapon.chosenSlot.hasWeaponInHands && timerAfterShoot > pauseTimeAfterShoot  || shotTimer > 0)
                    {
                        chaseTarget();
                        // Chasing and fleeing steer directly, so any wander path is dropped and
                        // replanned after the target is lost.
                        resetPath();
                    }
                    else
                    {
                        runFromTarget(deltaTime);
                        resetPath();
                    }
                }
                else
                {
                    randomMove();
                }
                
                isRunningInside = false;
            }
        }

        private void resetPath()
        {
            pathFound = false;
            currentPathPoint = 0;
            pathLength = 0;
        }

        private void runInsideRing()
        {
            if(!isRunningInside)
                resetPath();
            
            c.Move = Vector2.zero;

            // Getting within 1 unit of the last corner ends the path, so a new destination is
            // drawn.
            if (pathFound && Utils.CheckPlanarDistance(t.position, pathPoints[pathLength - 1], 1f))
            {
                resetPath();
            }

            if (!pathFound)
            {
                // The destination is a random point in a square of half-width 0.7 × radius around
                // the ring centre, kept only if the NavMesh lies within 0.05 units of it. On
                // failure Move stays zero and the bot tries again next frame.
                var d = GameModeBattleRoyale.ring.radius * 0.7f;
                var position = GameModeBattleRoyale.ring.t.position + new Vector3(Random.Range(-d,d), 0, Random.Range(-d,d));
                
                position.y = 0;
                if (NavMesh.SamplePosition(position, out navHit, 0.05f, NavMesh.AllAreas))
                {
                    pathFound = NavMesh.CalculatePath(t.position, position, NavMesh.AllAreas, path);
                    if (pathFound)
                    {
                        pathLength = path.GetCornersNonAlloc(pathPoints);
                        currentPathPoint = 0;
                    }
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

                    // A corner within 0.5 units counts as reached. The bot stands still that frame
                    // and steers at the next corner from the following frame.
                    if (Utils.CheckPlanarDistance(t.position, destination, 0.5f))
                    {
                        currentPathPoint++;
                        needToContinue = false;
                    }
                }

                if (needToContinue)
                {
                    Vector3 dir = destination - t.position;
                    dir.Normalize();
                    // Move is expressed in the forwardDirection frame: x is sideways and y
                    // forward, taken from the local x and z of the world direction.
                    Vector3 localDirection = character.forwardDirection.InverseTransformDirection(dir);
                    localDirection.Normalize();

                    c.Move.x = localDirection.x;
                    c.Move.y = localDirection.z;
                }
            }

            isInside = false;
        }

        private void chaseTarget()
        {
            if(inputOverrideByCollisionTimer > 0)
                return;

            // Steers at the target plus the aim jitter, and the same direction feeds the facing
            // test below.
            Vector3 dir = targetPlayer.t.position + aimingRandomOffset - t.position;
            dir.Normalize();
            Vector3 localDirection = character.forwardDirection.InverseTransformDirection(dir);
            localDirection.Normalize();

            c.Move.x = localDirection.x;
            c.Move.y = localDirection.z;

            Quaternion targetRotation = Quaternion.LookRotation(dir);
            Quaternion currentRotation = Quaternion.LookRotation(t.forward);

            float rotationDifference = Quaternion.Angle(targetRotation, currentRotation);

            // Fires only when armed, within 85% of weapon range on the ground plane and facing
            // within aimAngle. A shot sets a 0.1 to 0.3 second shotTimer that keeps the bot
            // chasing, and it restarts the post-shot pause.
            if (character.weapon.chosenSlot.hasWeaponInHands && Utils.CheckPlanarDistance(t.position, targetPlayer.t.position, character.weapon.chosenSlot.distance*0.85f) && rotationDifference < aimAngle)
            {
                c.Fire = true;
                shotTimer = Random.Range(0.1f, 0.3f);
                timerAfterShoot = 0;
            }

            // Zeroing the flee timer makes the first fleeing frame pick a direction at once.
            updateRunFromTargetTimer = 0;
        }

        private void runFromTarget(float deltaTime)
        {
            // The timer keeps running during a collision push, so an expired flee direction is
            // refreshed as soon as the push ends.
            updateRunFromTargetTimer -= deltaTime;
            if(inputOverrideByCollisionTimer > 0)
                return;

            if (updateRunFromTargetTimer <= 0)
            {
                // The flee heading points directly away from the target and is held for 0.5 to 2
                // seconds; between refreshes Move keeps its last value.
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

        /// <summary>
        /// Same ring-centred wandering as runInsideRing, but it yields to a collision push while
        /// one lasts.
        /// </summary>
        private void randomMove()
        {
            if(inputOverrideByCollisionTimer > 0)
                return;
            
            c.Move = Vector2.zero;

            if (pathFound && Utils.CheckPlanarDistance(t.position, pathPoints[pathLength - 1], 1f))
            {
                resetPath();
            }

            if (!pathFound)
            {
                var d = GameModeBattleRoyale.ring.radius * 0.7f;
                var position = GameModeBattleRoyale.ring.t.position + new Vector3(Random.Range(-d,d), 0, Random.Range(-d,d));
                position.y = 0;
                if (NavMesh.SamplePosition(position, out navHit, 0.05f, NavMesh.AllAreas))
                {
                    pathFound = NavMesh.CalculatePath(t.position, position, NavMesh.AllAreas, path);
                    if (pathFound)
                    {
                        pathLength = path.GetCornersNonAlloc(pathPoints);
                        currentPathPoint = 0;
                    }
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

                    if (Utils.CheckPlanarDistance(t.position, destination, 0.5f))
                    {
                        currentPathPoint++;
                        needToContinue = false;
                    }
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
        /// Contacts on either obstacle layer set Move along the first contact's normal, seen in the
        /// character's frame, and hold it for 0.2 to 0.8 seconds. Other layers and collisions
        /// without contacts are ignored.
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
