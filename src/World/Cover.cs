/*
 * Returns true for a snowball hit on this cover only when a crouching character lies just past it
 * along the snowball's path.
 */
using UnityEngine;
using Snow;
using Characters;

namespace World
{
    public class Cover : MonoBehaviour, ISnowballHittable
    {
        [SerializeField]
        private Collider2D coll;
        
        [SerializeField, Min(0)]
        private float coverTileDistance = 1.0f;

        [SerializeField]
        private LayerMask charactersLayerMask;
        
        public bool SnowballHit(Snowball snowball)
        {
            // Casts from the collider point nearest the snowball along its direction for one cell
            // plus coverTileDistance cells, two cell widths at the default.
            RaycastHit2D hit = Physics2D.Raycast(coll.ClosestPoint(snowball.Position), snowball.Parameters.direction, GridHelper.Inst.CellSize.x * (1 + coverTileDistance), charactersLayerMask);
            
            Character character = hit.collider?.gameObject.GetComponentInParent<Character>();
            if (character && character.IsCrouching)
            {
                return true;
            }

            return false;
        }
    }
}
