/*
 * Provides the abstract base for a team-bound 2D character moved by a Rigidbody2D. Awake caches
 * the body and child Animator, sets the lives and animation speeds, then calls the subclass's
 * AwakeInit. Update copies movement and state flags into Animator parameters each frame, then
 * calls UpdateExtension. A snowball hit takes one life, and at zero the character sends any
 * carried flag back to its base and calls the subclass's Freeze. Trigger contacts pick up an enemy
 * flag onto flagTransform, or score a carried flag at a tile of another team.
 */
using Snow;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;
using World;

namespace Characters
{
    [RequireComponent( typeof( Rigidbody2D ) )]
    public abstract class Character : MonoBehaviour, ISnowballHittable
    {
        [Header( "Char/Setup" )]
        [SerializeField] protected GameObject pfSnowball;
        [SerializeField] protected GameObject pfFreezeVFX;
        [SerializeField] protected Transform throwTransform;
        [SerializeField] protected Transform flagTransform;
        [SerializeField] protected Collider2D coll;

        [Header( "Char/Team" )]
        [SerializeField] protected byte team;

        [Header( "Char/Stats" )]
        [SerializeField, Min( 0 )] protected float speed = 150;
        [SerializeField] protected byte maxSnowballs = 3;
        [SerializeField] protected float collectSnowTime = 0.25f;
        [SerializeField, Min( 0 )] protected float snowballSnowAmountFactor = 1;
        [SerializeField, Min( 0 )] protected float throwSpeed = 7;
        /// <summary>
        /// Starting life count, copied into currLifes in Awake; as a byte it ranges 0 to 255.
        /// </summary>
        [SerializeField] protected byte lifes = 1;
        [SerializeField, Min( 0 )] protected float frozenTime = 5;

        [Header( "Char/Debug" )]
        [SerializeField, ReadOnly] protected bool isCrouching;
        [SerializeField, ReadOnly] protected bool isCollecting;
        [SerializeField, ReadOnly] protected byte currSnowballs;
        [SerializeField, ReadOnly] protected bool isFrozen;
        /// <summary>
        /// Lowered once per accepted snowball hit; the freeze path runs only when it reaches
        /// exactly zero.
        /// </summary>
        [SerializeField, ReadOnly] protected byte currLifes = 1;
        [SerializeField, ReadOnly] protected Flag flag;

        protected Rigidbody2D rb;
        protected Animator anim;

        public byte MaxSnowballs => maxSnowballs;
        public byte Lifes => lifes;
        public byte Team => team;
        public bool IsCrouching => isCrouching;
        public byte CurrSnowballs => currSnowballs;
        public bool IsFrozen => isFrozen;
        public byte CurrLifes => currLifes;
        public Flag Flag => flag;


        #region Update
        protected void Awake ()
        {
            rb = GetComponent<Rigidbody2D>();
            anim = GetComponentInChildren<Animator>();
            if ( !anim )
                Debug.LogWarning( $"{nameof( Character )}: no Animator found" );

            // sync animator parameters
            currLifes = lifes;
            // Playback speeds are reciprocals, so one animation cycle lasts the configured time:
            // collectSnowTime 0.25 gives CollectSpeed 4, and frozenTime 5 gives FreezeSpeed 0.2.
            anim.SetFloat( "CollectSpeed", 1 / collectSnowTime );
            anim.SetFloat( "FreezeSpeed", 1 / frozenTime );

            // Runs after rb and anim are cached, so subclass setup can use both.
            AwakeInit();
        }

        protected void Update ()
        {
            // WalkDir keeps its last value when vertical velocity is zero, so an idle character
            // keeps the up or down facing it last moved in.
            if ( rb.velocity.y > 0 )
                anim.SetInteger( "WalkDir", 1 );
            else if ( rb.velocity.y < 0 )
                anim.SetInteger( "WalkDir", -1 );

            anim.SetFloat( "WalkSpeed", rb.velocity.magnitude );
            anim.SetBool( "IsCollecting", isCollecting );
            anim.SetBool( "IsCrouching", isCrouching );
            anim.SetBool( "IsFrozen", isFrozen );

            UpdateExtension();
        }
        #endregion

        #region Weapons
        /// <summary>
        /// Returns false while frozen, so the snowball passes on without depositing snow; otherwise
        /// the hit always counts and returns true, even when lives remain.
        /// </summary>
        public bool SnowballHit ( Snowball snowball )
        {
            if ( isFrozen )
                return false;

            currLifes--;
            if ( currLifes == 0 )
            {
                if ( flag )
                {
                    // The flag goes back to its base before freezing, so a frozen character never
                    // carries it.
                    flag.ReturnToBase();
                    flag = null;
                }
                Freeze();
            }
            return true;
        }
        #endregion

        #region Flags
        private void OnTriggerEnter2D ( Collider2D other )
        {
            switch ( other.tag )
            {
                case "Flag":
                    // At most one flag is held; further flag triggers are ignored while one is
                    // carried.
                    if ( !flag )
                    {
                        Flag occuFlag = other.GetComponentInParent<Flag>();
                        // Only a flag of another team that nobody holds can be taken.
                        if ( occuFlag.Team != team && !occuFlag.PickedUp )
                        {
                            flag = occuFlag;
                            flag.Pickup( flagTransform );
                        }
                    }
                    break;
                case "FlagTile":    // points
                    if ( flag )
                    {
                        FlagTile flagTile = other.GetComponentInParent<FlagTile>();
                        // Scores at any tile whose team differs from the carried flag's; the point
                        // goes to the tile's team, then the flag returns to its base.
                        if ( flagTile.Team != flag.Team )
                        {
                            GameManager.Inst.AddScore( flagTile.Team );
                            flag.ReturnToBase();
                            flag = null;
                        }
                    }
                    break;
            }
        }
        #endregion


        protected abstract void AwakeInit ();
        protected abstract void UpdateExtension ();
        protected abstract void Freeze ();
    }
}
