/*
 * Creates one icon per snowball slot of the current player, and each frame shows held snowballs
 * fully opaque and empty slots at half alpha.
 */
using Characters.Player;
using UnityEngine;

namespace UI
{
    public class SnowballsHUD : MonoBehaviour
    {
        [SerializeField] private GameObject pfSnowballIcon;

        private PlayerController player;


        private void Start ()
        {
            player = PlayerController.Current;
            for ( int i = 0; i < player.MaxSnowballs; i++ )
                Instantiate( pfSnowballIcon, transform );
        }

        private void Update ()
        {
            int snowballIndex = 1;
            foreach ( Transform snowballTransform in transform )
                snowballTransform.GetComponent<CanvasGroup>().alpha = player.CurrSnowballs >= snowballIndex++ ? 1 : 0.5f;
        }
    }
}
