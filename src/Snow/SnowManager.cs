/*
 * Keeps the snow amount of every grid tile in a single-channel float RenderTexture, one texel per
 * tile, published as a global shader texture and changed through compute kernels. Awake builds the
 * texture and fills it with the GlobalSetSnowAmount kernel. Start asks each OnInitSnow subscriber
 * for one tile's amount, scales it by an optional mask and copies the result over the texture. A
 * coroutine then raises or lowers all tiles by the weather state at a fixed interval. Callers read
 * single tiles back from the GPU and collect or deposit snow per tile.
 */
using System;
using System.Collections;
using UnityEngine;
using Utils;
using Weather;

namespace Snow
{
    public class SnowManager : MonoBehaviour
    {
        [Header( "Setup" )]
        [SerializeField] private ComputeShader snowAmountShader;
        [SerializeField, ShowIf( nameof( useInitSnowMask ), true )]
        private Texture2D initSnowMask;

        [Header( "Snow" )]
        [SerializeField] private bool useInitSnowMask = true;
        [SerializeField, ShowIf( nameof( useInitSnowMask ), true )] private float initSnowMaskBias = 1.25f;
        [SerializeField] private bool updateSnow = true;
        [SerializeField, Min( 0 )] private float updateSnowInitDelay = 1;
        [SerializeField, Min( 0 )] private float updateSnowInterval = 1;
        [SerializeField] private float snowAmountChange = 0.01f;
        [SerializeField] private float defaultSnowballSnowAmount = 0.2f;

        [Header( "Debug" )]
        [SerializeField, ReadOnly] private RenderTexture snowTex;

        public static SnowManager Inst { get; private set; }
        /// <summary>
        /// Reads through Inst, so it only works once Awake has run.
        /// </summary>
        public static float DefaultSnowballSnowAmount => Inst.defaultSnowballSnowAmount;
        /// <summary>
        /// Each handler reports a single tile and its amount.
        /// </summary>
        public event Func<(Vector2Int tileCoords, float snowAmount)> OnInitSnow;


        private void Awake ()
        {
            Inst = this;
            if ( !snowAmountShader )
                Debug.LogWarning( $"{nameof( SnowManager )}: no snow amount shader assigned" );

            // The size equals the grid's tile counts, so texel (x, y) is tile (x, y); GridHelper
            // must already be set up.
            snowTex = new RenderTexture( GridHelper.Inst.GridTileSize.x, GridHelper.Inst.GridTileSize.y, 0, RenderTextureFormat.RFloat );
            snowTex.filterMode = FilterMode.Point;
            snowTex.wrapMode = TextureWrapMode.Clamp;
            snowTex.enableRandomWrite = true;
            snowTex.Create();
            Shader.SetGlobalTexture( "_GlobalSnowAmountTex", snowTex );
            Shader.SetGlobalFloat( "_SnowballSnowAmount", defaultSnowballSnowAmount );
            // Sets every tile to 1 first; if OnInitSnow has no handlers, every tile keeps this
            // value.
            DispatchSnowAmountShader( "GlobalSetSnowAmount", 1, default );

            // Without an assigned mask, a grid-sized texture is created so the sampling in Start
            // still has a texture to read.
            if ( !initSnowMask )
            {
                initSnowMask = new Texture2D( GridHelper.Inst.GridTileSize.x, GridHelper.Inst.GridTileSize.y, TextureFormat.ARGB32, 1, true );
                initSnowMask.filterMode = FilterMode.Point;
                initSnowMask.wrapMode = TextureWrapMode.Repeat;
            }
        }

        private void Start ()
        {
            // init snow amount
            if ( OnInitSnow != null )
            {
                Texture2D snowTexInit = new Texture2D( GridHelper.Inst.GridTileSize.x, GridHelper.Inst.GridTileSize.y, TextureFormat.RFloat, 1, true );
                snowTexInit.filterMode = FilterMode.Point;
                snowTexInit.wrapMode = TextureWrapMode.Clamp;

                // Invoking a multicast Func directly returns only the last handler's result, so
                // each handler is called separately.
                foreach ( Func<(Vector2Int tileCoords, float snowAmount)> invHandler in OnInitSnow.GetInvocationList() )
                {
                    (Vector2Int tileCoords, float snowAmount) = invHandler();
                    // Samples the mask's red channel at the tile's normalized position and scales
                    // it by the bias: a mask value of 0.8 with bias 1.25 leaves the amount
                    // unchanged.
                    if ( useInitSnowMask )
                        snowAmount *= initSnowMask.GetPixelBilinear( ( float )tileCoords.x / GridHelper.Inst.GridTileSize.x, ( float )tileCoords.y / GridHelper.Inst.GridTileSize.y ).r
                                    * initSnowMaskBias;

                    // The amount goes into the red channel, the one an RFloat texture stores.
                    snowTexInit.SetPixel( tileCoords.x, tileCoords.y, Color.red * snowAmount );
                }

                snowTexInit.Apply( false );
                // Replaces the whole GPU texture, so tiles that no handler set take whatever
                // snowTexInit holds there.
                Graphics.CopyTexture( snowTexInit, snowTex );
            }

            StartCoroutine( UpdateSnowRoutine() );
        }


        public float GetTileSnowAmount ( Vector2Int tileCoords )
        {
            // Reads through ReadPixels on the active render texture, then restores the previous
            // target; each call creates and destroys a 1×1 texture and waits for the GPU.
            RenderTexture prevActive = RenderTexture.active;
            RenderTexture.active = snowTex;
            Texture2D reader = new Texture2D( 1, 1, TextureFormat.RFloat, 1, true );
            reader.ReadPixels( new Rect( tileCoords.x, tileCoords.y, 1, 1 ), 0, 0 );
            RenderTexture.active = prevActive;

            float snowAmount = reader.GetPixel( 0, 0 ).r;
            Destroy( reader );
            return snowAmount;
        }

        public void SetTileSnowAmount ( Vector2Int tileCoords, float snowAmount )
        {
            DispatchSnowAmountShader( "TileSetSnowAmount", snowAmount, tileCoords );
        }

        public void ChangeTileSnowAmount ( Vector2Int tileCoords, float snowAmount )
        {
            DispatchSnowAmountShader( "TileChangeSnowAmount", snowAmount, tileCoords );
        }

        public bool IsSnowballCollectable ( Vector2Int tileCoords, float snowballSnowAmountFactor = 1 )
        {
            float tileAmount = GetTileSnowAmount( tileCoords );
            // The threshold scales with the factor: a default of 0.2 and a factor of 1.5 need at
            // least 0.3 on the tile.
            return tileAmount >= defaultSnowballSnowAmount * snowballSnowAmountFactor;
        }

        public bool CollectSnow ( Vector2Int tileCoords, float snowballSnowAmountFactor = 1 )
        {
            // Checks and subtracts the same amount: a tile holding 0.5 with factor 1 drops to 0.3
            // and returns true.
            if ( IsSnowballCollectable( tileCoords, snowballSnowAmountFactor ) )
            {
                ChangeTileSnowAmount( tileCoords, -defaultSnowballSnowAmount * snowballSnowAmountFactor );
                return true;
            }
            return false;
        }

        private IEnumerator UpdateSnowRoutine ()
        {
            // The first change waits updateSnowInitDelay, then repeats every updateSnowInterval;
            // updateSnow is rechecked each tick, so clearing it pauses changes without ending the
            // coroutine.
            yield return new WaitForSeconds( updateSnowInitDelay );
            while ( true )
            {
                if ( updateSnow )
                {
                    // Snowing adds snowAmountChange and Warm removes it; other states dispatch a
                    // change of 0.
                    float snowAmount = WeatherManager.Inst.WeatherState switch
                    {
                        WeatherState.Neutral => 0,
                        WeatherState.Snowing => snowAmountChange,
                        WeatherState.Warm => -snowAmountChange,
                        _ => 0
                    };
                    DispatchSnowAmountShader( "GlobalChangeSnowAmount", snowAmount );
                }
                yield return new WaitForSeconds( updateSnowInterval );
            }
        }

        /// <summary>
        /// Every kernel runs over the whole texture in 8×8 groups, with CeilToInt covering partial
        /// groups: a 20×12 grid dispatches 3×2 groups. Global kernels receive tile (0, 0).
        /// </summary>
        private void DispatchSnowAmountShader ( string kernel, float snowAmount, Vector2Int tileCoords = default )
        {
            snowAmountShader.SetFloat( "_SnowAmount", snowAmount );
            snowAmountShader.SetInt( "_TileCoordX", tileCoords.x );
            snowAmountShader.SetInt( "_TileCoordY", tileCoords.y );
            snowAmountShader.Dispatch( snowAmountShader.FindKernel( kernel ),
                Mathf.CeilToInt( snowTex.width / 8f ), Mathf.CeilToInt( snowTex.height / 8f ), 1 );
        }
    }
}
