/*
 * Drives a computer-controlled snowball fighter each frame. UpdateExtension clears any temporary
 * destination. It then throws along the four axes at a visible unfrozen enemy and steers to line
 * up with the nearest enemy in range, but snowball evasion can override that steering, and snow
 * collection starts only when not evading. FixedUpdate moves the body toward the temporary
 * destination if one was set, otherwise along the configured waypoint list. The async collection
 * and freeze timers share the isCollecting and isFrozen flags, so a freeze cancels a pending
 * collection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Utils;
using Snow;

namespace Characters.NPC
{
    public class NPCController : Character
    {
        /// <summary>
        /// Distance in world units below which Move treats a destination as reached.
        /// </summary>
        private const float WAYPOINT_REACHED_DIST = 0.1f;
        private const float WAYPOINT_GIZMO_RADIUS = 0.25f;


        [Header("NPC/Setup")]
        [SerializeField]
        private LayerMask charactersLayerMask;
        [SerializeField]
        private LayerMask snowballsLayerMask;
        [SerializeField]
        private LayerMask snowballsObstaclesLayerMask;
        [SerializeField]
        private bool waypointsOrderRandom = false;

        [Header("NPC/Stats")]
        [SerializeField, Min(0f)]
        private float throwRange = 8f;
        [SerializeField, Min(0f)]
        private float throwPause = 0.66f;

        [Header("NPC/Waypoints")]
        [SerializeField]
        private Vector2[] waypoints = new Vector2[0];
        [SerializeField, ShowIf("waypointsOrderRandom", false)]
        private bool waypointsLoop = true;

        [Header("NPC/Debug")]
        [SerializeField, ReadOnly]
        private int currWaypointIndex = 0;
        [SerializeField, ReadOnly]
        private float lastThrowTimestamp = float.MinValue;
        [SerializeField, ReadOnly]
        private float currSteadyRandom = 0f;
        /// <summary>
        /// Temporary destination that takes precedence over the waypoint list; it is cleared at the
        /// start of each UpdateExtension and in Move once reached.
        /// </summary>
        private Vector2? overrideWaypoint = null;
        /// <summary>
        /// Reused per-axis ray results keyed by direction, so Targetting can pass the key straight
        /// to Throw.
        /// </summary>
        private Dictionary<Vector2, RaycastHit2D> allDirectionRaycastHits = new Dictionary<Vector2, RaycastHit2D>(4);


        protected override void AwakeInit()
        {
            // Create a default waypoint if the list is empty
            if (this.waypoints.Length == 0)
            {
                // A single waypoint at the start position keeps waypoints[currWaypointIndex]
                // valid, so the NPC stays where it spawned.
                this.waypoints = new Vector2[]
                {
                    this.rb.position,
                };
            }
        }

        private void Start()
        {
            // Runs for the component's lifetime, feeding currSteadyRandom to Evade.
            StartCoroutine(SteadyRandomRoutine());
        }

        protected override void UpdateExtension()
        {
            // Cleared first so a destination from an earlier frame does not persist; SearchEnemy
            // and then Evade may set it again, and Evade runs last so dodging wins over lining up
            // with an enemy.
            this.overrideWaypoint = null;

            Targetting();
            SearchEnemy();

            // Evade returns true while frozen or dodging, which skips collecting; crouching behind
            // cover returns false, so collecting can still start.
            if (Evade() == false)
            {
                CollectSnow();
            }
        }
        
        private void FixedUpdate()
        {
            Move();
        }

        private void Targetting()
        {
            if (this.isCollecting == true || this.isFrozen == true || this.currSnowballs == 0)
                return;

            // Each origin is shifted from the body centre by the collider transform's scale on
            // that axis, e.g. a scale of (1, 2) starts the up ray 2 units above.
            this.allDirectionRaycastHits[Vector2.up] = Physics2D.Raycast(this.rb.position + Vector2.up * this.coll.transform.localScale, Vector2.up, this.throwRange, this.charactersLayerMask);
            this.allDirectionRaycastHits[Vector2.left] = Physics2D.Raycast(this.rb.position + Vector2.left * this.coll.transform.localScale, Vector2.left, this.throwRange, this.charactersLayerMask);
            this.allDirectionRaycastHits[Vector2.right] = Physics2D.Raycast(this.rb.position + Vector2.right * this.coll.transform.localScale, Vector2.right, this.throwRange, this.charactersLayerMask);
            this.allDirectionRaycastHits[Vector2.down] = Physics2D.Raycast(this.rb.position + Vector2.down * this.coll.transform.localScale, Vector2.down, this.throwRange, this.charactersLayerMask);

            // Throw may be called for more than one axis in a frame, but when throwPause is above
            // zero its cooldown lets only the first through.
            foreach (var kv in this.allDirectionRaycastHits)
            {
                Character character = kv.Value.collider?.GetComponentInParent<Character>();
                if (character && character.Team != this.team && character.IsFrozen == false)
                    Throw(kv.Key);
            }
        }

        private void SearchEnemy()
        {
            if (this.currSnowballs == 0)
                return;

            // A zero-distance circle cast returns every character collider overlapping the
            // throw-range circle.
            var hits = Physics2D.CircleCastAll(this.rb.position, this.throwRange, Vector2.up, 0, this.charactersLayerMask);
            Character closestEnemy = null;
            float closestDist = float.MaxValue;
            foreach (var hit in hits)
            {
                var character = hit.collider.GetComponentInParent<Character>();
                if (character && character.Team != this.team && character.IsFrozen == false)
                {
                    // Distances are measured between transform positions rather than hit points.
                    float dist = Vector3.Distance(this.transform.position, character.transform.position);
                    if (dist < closestDist)
                    {
                        closestEnemy = character;
                        closestDist = dist;
                    }
                }
            }

            if (closestEnemy)
            {
                Vector2 dir = closestEnemy.transform.position - this.transform.position;
                // Lines up on the axis where the enemy is farther. For an enemy offset (5, 1), the
                // destination moves 1 unit vertically so the right ray in Targetting can reach it.
                if (Mathf.Abs(dir.x) > Mathf.Abs(dir.y))
                    this.overrideWaypoint = new Vector2(this.rb.position.x, this.rb.position.y + dir.y);
                else
                    this.overrideWaypoint = new Vector2(this.rb.position.x + dir.x, this.rb.position.y);
            }
        }

        private bool Evade()
        {
            if (this.isFrozen == true)
                return true;

            // Does not evade by default
            this.isCrouching = false;

            const float evadeDistCellFactor = 3f; // How far the NPC searches for snowballs
            const float perpVectorAngle = 90f;
            // The search radius is three grid cells, e.g. 3 units with a cell width of 1.
            var hits = Physics2D.CircleCastAll(this.rb.position, GridHelper.Inst.CellSize.x * evadeDistCellFactor, Vector2.up, 0, this.snowballsLayerMask);
            if (hits.Length > 0)
            {
                // Only the first hit in the returned array is considered.
                Vector2 dirToSnowball = hits[0].point - this.rb.position;
                RaycastHit2D obstacleInDirToSnowball = Physics2D.Raycast(this.rb.position, dirToSnowball.normalized, dirToSnowball.magnitude, this.snowballsObstaclesLayerMask);
                // An obstacle between the NPC and the snowball makes it crouch in place instead of
                // moving, and Move holds a crouching body still.
                if (obstacleInDirToSnowball.collider != null)
                {
                    // Crouch behind the obstacle
                    this.isCrouching = true;
                    return false;
                }

                // Rotates the vector to the snowball by plus or minus 90 degrees, with the side
                // taken from currSteadyRandom so it holds for up to a second. The sidestep is as
                // long as the distance to the snowball.
                Vector3 perpVector = Quaternion.Euler(0, 0, (this.currSteadyRandom > 0.5f ? 1f : -1f) * perpVectorAngle) * dirToSnowball;
                this.overrideWaypoint = this.rb.position + new Vector2(perpVector.x, perpVector.y);

                return true;
            }
            else
            {
                return false;
            }
        }

        private async void CollectSnow()
        {
            if (this.isCollecting == true || this.isFrozen == true)
                return;
            if (this.currSnowballs >= this.maxSnowballs)
                return; // Max snowballs reached! Abort now
            // The grid call happens before the wait, so a freeze during the wait cancels only the
            // snowball increment.
            if (SnowManager.Inst.CollectSnow(GridHelper.Inst.PosToTileCoords(transform.position), this.snowballSnowAmountFactor) == false)
                return; // No snow to collect, abort

            this.isCollecting = true;

            // As an async void method, it returns to UpdateExtension at this await and finishes
            // later; isCollecting blocks further calls in the meantime.
            await Task.Delay((int)(this.collectSnowTime * 1000f));
            
            // Freeze clears isCollecting, which is how a pending collection learns it was
            // cancelled.
            if (this.isCollecting == false)
                return; // Freezing cancelled the collection
            this.currSnowballs++;
            this.isCollecting = false;
        }

        private void Move()
        {
            if (this.isCrouching == true || this.isCollecting == true || this.isFrozen == true)
            {
                this.rb.velocity = Vector2.zero;
                return;
            }

            Vector2 nextWaypoint = this.overrideWaypoint.HasValue ? this.overrideWaypoint.Value : this.waypoints[this.currWaypointIndex];

            // Check if the current waypoint has been reached
            if (Vector2.Distance(this.rb.position, nextWaypoint) < WAYPOINT_REACHED_DIST)
            {
                // Reaching a temporary destination clears it without advancing the waypoint index.
                if (this.overrideWaypoint != null)
                {
                    this.overrideWaypoint = null;
                }
                else
                {
                    // Random order may pick the current index again. Looping wraps, e.g. with
                    // three waypoints index 2 goes to 0; otherwise the index stops at the last
                    // waypoint and the NPC stays there.
                    if (this.waypointsOrderRandom)
                        this.currWaypointIndex = Random.Range(0, this.waypoints.Length);
                    else if (this.waypointsLoop)
                        this.currWaypointIndex = (this.currWaypointIndex + 1) % this.waypoints.Length;
                    else
                        this.currWaypointIndex = Mathf.Min(this.currWaypointIndex + 1, this.waypoints.Length - 1);
                }

                // Stops for this physics step on arrival; movement toward the next destination
                // resumes on the following step.
                this.rb.velocity = Vector2.zero;
                return;
            }

            // Move towards the waypoint
            this.rb.velocity = (nextWaypoint - this.rb.position).normalized * this.speed * Time.fixedDeltaTime;
        }

        private void Throw(Vector2 dir)
        {
            // Cooldown: with throwPause 0.66 and a throw at 10 s, the next throw is allowed from
            // 10.66 s.
            if (this.lastThrowTimestamp + this.throwPause > Time.time)
                return; // Cannot throw yet

            Snowball.Create(this.coll, this.throwTransform.position, new SnowballParams
            {
                snowAmount = SnowManager.DefaultSnowballSnowAmount * this.snowballSnowAmountFactor,
                speed = this.throwSpeed,
                direction = dir,
                range = this.throwRange
            });

            this.currSnowballs--;
            this.lastThrowTimestamp = Time.time;
            this.anim.SetTrigger("Throw");
        }

        private IEnumerator SteadyRandomRoutine()
        {
            while (true)
            {
                this.currSteadyRandom = Random.value;
                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Clears crouching, collecting and ammo, restores lives, then keeps isFrozen set for
        /// frozenTime seconds; clearing isCollecting cancels any collection awaiting its delay.
        /// </summary>
        protected override async void Freeze()
        {
            this.isCrouching = false;
            this.isCollecting = false;
            this.currSnowballs = 0;
            this.currLifes = this.lifes;

            // Start frozen time
            this.isFrozen = true;
            Instantiate(this.pfFreezeVFX, transform.position, Quaternion.identity);
            await Task.Delay((int)(this.frozenTime * 1000f));
            this.isFrozen = false;
            // End frozen time
        }
    }
}
