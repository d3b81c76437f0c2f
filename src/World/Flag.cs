/*
 * Holds a flag's team and carried state: Init colours it and links its home FlagTile, Pickup
 * attaches it to a carrier's origin, and ReturnToBase detaches it onto that tile.
 */
using UnityEngine;

namespace World
{
    public class Flag : MonoBehaviour
    {
        private byte team;
        private bool pickedUp;
        
        private FlagTile tile;
        
        public byte Team => team;
        public bool PickedUp => pickedUp;

        public Flag Init(byte team, Color color, FlagTile tile)
        {
            this.team = team;
            this.tile = tile;
            
            GetComponentInChildren<SpriteRenderer>().color = color;

            return this;
        }

        public void Pickup(Transform parent)
        {
            pickedUp = true;
            
            transform.parent = parent;
            transform.localPosition = Vector3.zero;
        }

        public void ReturnToBase()
        {
            pickedUp = false;
            
            transform.parent = null;
            transform.position = tile.transform.position;
        }
    }
}
