/*
 * Moves a thrown snowball in a straight line and deposits its snow on the tile where it ends.
 * Create spawns the prefab at the throw origin, ignores collisions with the thrower's collider,
 * and starts a coroutine that steps the body toward origin plus direction times range on each
 * physics step. The ball stops on reaching that point or when a hit target accepts it. Both paths
 * go through TransferSnowToTile, which adds parameters.snowAmount to that tile and destroys the
 * object.
 */
using System.Collections;
using UnityEngine;

namespace Snow
{
    public interface ISnowballHittable
    {
        /// <summary>
        /// Returning false lets the ball keep flying through the target.
        /// </summary>
        public bool SnowballHit(Snowball snowball);
    }


    [RequireComponent( typeof( Rigidbody2D ), typeof( CircleCollider2D ) )]
    public class Snowball : MonoBehaviour
    {
        [SerializeField] private GameObject pfHitVFX;

        [Header( "Debug" )]
        [SerializeField, Utils.ReadOnly] private Vector2 throwOrigin;
        [SerializeField, Utils.ReadOnly] private SnowballParams parameters;
        private static GameObject pfSnowball;
        private Rigidbody2D rb;
        private CircleCollider2D coll;

        public Vector2 Position => rb.position;
        public Vector2 ThrowOrigin => throwOrigin;
        public SnowballParams Parameters => parameters;


        private void Awake ()
        {
            rb = GetComponent<Rigidbody2D>();
            coll = GetComponent<CircleCollider2D>();
            // Starts disabled so nothing triggers before Create sets the parameters; its enabled
            // flag later marks whether snow is still owed.
            coll.enabled = false;
        }

        public static Snowball Create ( Collider2D originColl, Vector2 throwOrigin, SnowballParams parameters )
        {
            // The prefab is loaded once and kept in a static for later throws.
            if ( !pfSnowball )
                pfSnowball = Resources.Load<GameObject>( "Prefabs/Snowball" );

            Snowball snowball = Instantiate( pfSnowball, throwOrigin, Quaternion.identity ).GetComponent<Snowball>();
            snowball.throwOrigin = throwOrigin;
            snowball.parameters = parameters;
            Physics2D.IgnoreCollision( originColl, snowball.coll );
            snowball.coll.enabled = true;
            snowball.StartCoroutine( snowball.ThrowRoutine() );

            return snowball;
        }

        private IEnumerator ThrowRoutine ()
        {
            // Turns the body to face its direction: (0, 1) gives 90 degrees.
            rb.SetRotation( Vector2.SignedAngle( Vector2.right, parameters.direction ) );
            Vector2 target = throwOrigin + parameters.direction.normalized * parameters.range;
            while ( rb.position != target )
            {
                // MoveTowards never overshoots, so the position ends up exactly on target and the
                // loop exits.
                rb.MovePosition( Vector2.MoveTowards( rb.position, target, parameters.speed * Time.fixedDeltaTime ) );
                yield return new WaitForFixedUpdate();
            }

            TransferSnowToTile();
        }

        private void OnTriggerEnter2D ( Collider2D other )
        {
            var snowballHittable = other.GetComponentInParent<ISnowballHittable>();
            if ( coll.enabled && snowballHittable != null && snowballHittable.SnowballHit( this ) )
                TransferSnowToTile();
        }

        private void TransferSnowToTile ()
        {
            if ( !coll.enabled )
                return; // snow already transferred, destroy pending
            coll.enabled = false;
            SnowManager.Inst.ChangeTileSnowAmount( GridHelper.Inst.PosToTileCoords( rb.position ), parameters.snowAmount );
            Destroy( gameObject );
        }

        private void OnDestroy ()
        {
            // The hit effect is spawned only while the scene is loaded, so unloading does not
            // create effects.
            if ( gameObject.scene.isLoaded )
                Instantiate( pfHitVFX, transform.position, Quaternion.identity );
        }
    }
}
