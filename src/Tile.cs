/*
 * Holds a tile's E_TileId and its Bounds as public fields for other code.
 */
using UnityEngine;

public class Tile : MonoBehaviour
{
    public E_TileId m_id;
    public Bounds m_bounds;
}
