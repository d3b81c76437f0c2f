/*
 * Creates one icon per starting life of the current player, and each frame colours icons red up to
 * the lives left and white beyond.
 */
using Characters.Player;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class LifesHUD : MonoBehaviour
    {
        [SerializeField] private GameObject pfLifeIcon;

        private PlayerController player;


        private void Start ()
        {
            player = PlayerController.Current;
            for ( int i = 0; i < player.Lifes; i++ )
                Instantiate( pfLifeIcon, transform );
        }

        private void Update ()
        {
            int lifeIndex = 1;
            foreach ( Transform lifeTransform in transform )
                lifeTransform.GetComponent<Image>().color = player.CurrLifes >= lifeIndex++ ? Color.red : Color.white;
        }
    }
}
