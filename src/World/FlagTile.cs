/*
 * In Start, spawns one flag from the prefab at this tile's position and sets it up with this
 * tile's team and colour, making this tile its home for ReturnToBase.
 */
using UnityEngine;

namespace World
{
    public class FlagTile : MonoBehaviour
    {
        [Header("Setup")]
        [SerializeField]
        private GameObject pfFlag;
        
        [Header("Settings")]
        [SerializeField]
        private byte team;
        [SerializeField]
        private Color flagColor;

        public byte Team => team;
        
        private void Start()
        {
            Flag flag = Instantiate(pfFlag, transform.position, Quaternion.identity).GetComponent<Flag>();
            flag.Init(team, flagColor, this);
        }
    }
}
