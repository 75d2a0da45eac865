/*
 * Holds one grid slot: its type, grid coordinates, exit rotation, the objects made for it, and its
 * world-space centre and size. CCanvasGrid sets the type while reading the level and calls Set
 * during layout. IsInside tests a point against the stored rectangle, and CanReceiveOrder asks
 * CGlobalVar.m_Level what already occupies the cell.
 */
using UnityEngine;
using UnityEngine.UI;
public class CCell
{
    public enum ECellType
    {
        Default,
        Ground,
        Exit
    };

    public int       m_i;
    public int       m_j;
    public float     m_Rotation;

    public  GameObject  m_gameObject;
    public  GameObject  m_GameObjectDecoration;
    public   Vector2    m_CenterPosition;
    public   Vector2    m_Size;

    public   ECellType  m_Type;

    /// <summary>
    /// A null decoration leaves any earlier one in place.
    /// </summary>
    public  void    Set(GameObject go, GameObject goDecoration, int i, int j, Vector2 centerPosition, Vector2 size)
    {
        m_gameObject = go;
        m_i = i;
        m_j = j;

        m_CenterPosition = centerPosition;
        m_Size = size;

        if (goDecoration != null)
        {
            m_GameObjectDecoration = goDecoration;
        }
    }

    public  void    SetColor()
    {
        // Tints the cell's Image orange. A cell object without an Image stays unchanged.
        UnityEngine.Color col = new Color32(255,106,0,255);
        Image img = m_gameObject.GetComponent<Image>();

        if (img != null)
            img.color = col;
    }

    /// <summary>
    /// Inclusive test against the axis-aligned rectangle. The margin shrinks each half-extent to
    /// 95%, so a 65-wide cell accepts x within 30.875 of the centre instead of 32.5.
    /// </summary>
    public   bool    IsInside(Vector2 V, bool UseInteriorMargin)
    {
        float x = m_Size.x / 2f;
        float y = m_Size.y / 2f;

        if (UseInteriorMargin)
        {
            x = m_Size.x / 2f * 0.95f;
            y = m_Size.y / 2f * 0.95f;
        }

        if (V.x >= m_CenterPosition.x - x &&
            V.x <= m_CenterPosition.x + x &&
            V.y >= m_CenterPosition.y - y &&
            V.y <= m_CenterPosition.y + y)
            return true;

        return false;
    }

    public  void    SetType(ECellType NewType)
    {
        m_Type = NewType;
    }

    /// <summary>
    /// True only for a ground cell that has no order, no hole, water, hostage or bad-farmer asset,
    /// and no sheep starting on it. Other asset types do not block.
    /// </summary>
    public   bool    CanReceiveOrder()
    {
        if (m_Type != ECellType.Ground)
        {
            return false;
        }

        COrder order = CGlobalVar.m_Level.GetOrderPutOnCell(new Vector2Int(m_i, m_j));
        if (order != null)
        {
            return false;
        }

        CAsset Asset = CGlobalVar.m_Level.GetAssetPutOnCell(new Vector2Int(m_i, m_j));

        if (Asset != null)
        {
            switch (Asset.m_Data.m_Type)
            {
                case CAsset.EType.Hole:
                    return false;

                case CAsset.EType.Water1:
                    return false;
                case CAsset.EType.Water2:
                    return false;
                case CAsset.EType.Water3:
                    return false;
                case CAsset.EType.Water4:
                    return false;

                case CAsset.EType.Hostage:
                    return false;
                case CAsset.EType.BadFarmer:
                    return false;
                default:
                    break;
            }
        }
        // Compares against each sheep's initial cell, not its current one.
        for (int k = 0; k < CGlobalVar.m_Level.m_NbSheepInUse; k++)
        {
            if (CGlobalVar.m_Level.m_Sheep[k] != null)
            {
                if (CGlobalVar.m_Level.m_Sheep[k].GetInitialCell().x == m_i &&
                    CGlobalVar.m_Level.m_Sheep[k].GetInitialCell().y == m_j)
                {
                    return false;
                }
            }
        }

        return true;
    }
}
