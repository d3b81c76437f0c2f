/*
 * Passes the tree's normalised grid position to its shader once in Awake through a property block,
 * so trees sharing one material can each read their own tile UV.
 */
using Utils;

using UnityEngine;

namespace World
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class Tree : MonoBehaviour
    {
        private void Awake()
        {
            SpriteRenderer sr = GetComponent<SpriteRenderer>();
            // Subtracting the local y offset looks up the tile at the parent's height rather than
            // the raised sprite's.
            Vector2Int tileCoords = GridHelper.Inst.PosToTileCoords(transform.position + Vector3.down * transform.localPosition.y);
            
            MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();

            sr.GetPropertyBlock(propertyBlock);
            
            propertyBlock.SetVector("_TileUV", new Vector4((float)tileCoords.x / GridHelper.Inst.GridTileSize.x, (float)tileCoords.y / GridHelper.Inst.GridTileSize.y));
            
            sr.SetPropertyBlock(propertyBlock);
        }
    }
}
