/*
 * Measures the tilemap's size once in Awake and converts world positions into integer tile
 * coordinates counted from the grid's bottom-left corner, through the static Inst. Init takes the
 * bottom-left and top-right child tiles, adds one cell to get a full size, halves it, and
 * precomputes offsets so PosToTileCoords needs only an add, a divide and a floor.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using Utils;

public class GridHelper : MonoBehaviour
{
    [Header("Setup")]
    [SerializeField]
    private Tilemap tilemap;
    
    [Header("Debug")]
    [SerializeField, ReadOnly]
    private Vector2 gridCenter;
    [SerializeField, ReadOnly]
    private Vector2 gridExtents;
    [SerializeField, ReadOnly]
    private Vector2Int gridTileSize;

    private float posToTileCoordsAdjustmentX;
    private float posToTileCoordsAdjustmentY;
    
    public static GridHelper Inst { get; private set; }

    public Vector3 CellSize => tilemap.cellSize;
    public Vector2 GridCenter => gridCenter;
    public Vector2 GridExtents => gridExtents;
    public Vector2Int GridTileSize => gridTileSize;

    private void Awake()
    {
        Inst = this;

        Init();
    }
    
    private void Init()
    {
        gridCenter = transform.position;
        
        Vector3 minCellExtents = Vector3.positiveInfinity;
        Vector3 maxCellExtents = Vector3.negativeInfinity;
        foreach (Transform tile in tilemap.transform)
        {
            // A tile replaces the minimum only if it is at or below it on both axes, so the scan
            // keeps a bottom-left tile; the first tile always beats the infinity start values.
            if (tile.position.x <= minCellExtents.x && tile.position.y <= minCellExtents.y)
            {
                minCellExtents = tile.position;
            }

            if (tile.position.x >= maxCellExtents.x && tile.position.y >= maxCellExtents.y)
            {
                maxCellExtents = tile.position;
            }
        }

        gridExtents = new Vector2(maxCellExtents.x - minCellExtents.x, maxCellExtents.y - minCellExtents.y);
        // Adding one cell turns centre-to-centre spacing into full width: tiles at x 0 and 9 with
        // cell size 1 give 9 + 1 = 10, halved to 5.
        gridExtents += new Vector2(tilemap.cellSize.x, tilemap.cellSize.y);

        gridExtents *= 0.5f;

        gridTileSize = new Vector2Int((int)(gridExtents.x * 2f / tilemap.cellSize.x), (int)(gridExtents.y * 2f / tilemap.cellSize.y));

        // Moves the origin to the grid's left and bottom edges, with the grid centred on this
        // object: with centre 0 and extent 5, x = -5 maps to tile 0 and x = 4.9 to tile 9.
        posToTileCoordsAdjustmentX = gridExtents.x - gridCenter.x;
        posToTileCoordsAdjustmentY = gridExtents.y - gridCenter.y;
    }

    public Vector2Int PosToTileCoords(Vector3 pos)
    {
        return new Vector2Int(Mathf.FloorToInt((pos.x + posToTileCoordsAdjustmentX) / tilemap.cellSize.x), Mathf.FloorToInt((pos.y + posToTileCoordsAdjustmentY) / tilemap.cellSize.y));
    }
}
