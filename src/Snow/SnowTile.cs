/*
 * Ties a scene tile to its texel in the snow texture. Awake removes the object's own
 * SpriteRenderer, works out the tile coordinates from its position, and passes them normalized as
 * _TileUV to tileRenderer so its material samples that texel. With setSnowAmountOnStart on, it
 * subscribes to OnInitSnow, which takes effect only if SnowManager.Start has not yet gathered
 * handlers. Otherwise its amount is set only through the context menu.
 */
using UnityEngine;
using Utils;

namespace Snow
{
    public class SnowTile : MonoBehaviour
    {
        [Header( "Setup" )]
        [SerializeField] private SpriteRenderer tileRenderer;

        [Header( "Snow" )]
        [SerializeField] private bool randomSnowAmount = true;
        [SerializeField, ShowIf( nameof( randomSnowAmount ), true )]
        private AnimationCurve randomDistribution = AnimationCurve.Linear( 0, 0, 1, 1 );
        [SerializeField, ShowIf( nameof( randomSnowAmount ), false )]
        private float setSnowAmount = 0.75f;
        [SerializeField] private bool setSnowAmountOnStart = true;

        private Vector2Int tileCoords;
        private MaterialPropertyBlock matProps;


        private void Awake ()
        {
            Destroy( GetComponent<SpriteRenderer>() );
            tileCoords = GridHelper.Inst.PosToTileCoords( transform.position );
            matProps = new MaterialPropertyBlock();
            // Reads the existing block first, so properties already on the renderer are kept.
            tileRenderer.GetPropertyBlock( matProps );
            matProps.SetVector( "_TileUV", new Vector4(
                ( float )tileCoords.x / GridHelper.Inst.GridTileSize.x, ( float )tileCoords.y / GridHelper.Inst.GridTileSize.y,
                0, 0 ) );
            tileRenderer.SetPropertyBlock( matProps );

            if ( setSnowAmountOnStart )
                SnowManager.Inst.OnInitSnow += InitSnowHandler;
        }

        [ContextMenu( "Set Snow Amount" )]
        public void SetSnowAmount ()
        {
            SnowManager.Inst.SetTileSnowAmount( tileCoords, CalcSnowAmount() );
        }

        private (Vector2Int tileCoords, float snowAmount) InitSnowHandler ()
        {
            return (tileCoords, CalcSnowAmount());
        }

        private float CalcSnowAmount ()
        {
            if ( randomSnowAmount )
                setSnowAmount = Mathf.Clamp01( randomDistribution.Evaluate( Random.Range( 0, 1f ) ) );
            return setSnowAmount;
        }
    }
}
