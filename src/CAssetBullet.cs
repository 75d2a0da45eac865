/*
 * A square UI projectile that starts hidden, is placed, sized and rotated by SetParams, then each
 * frame moves along its facing and hides itself when it leaves its parent rect, hits a level asset
 * or crosses a wall. It remembers its last grid cell so a wall check compares that cell with the
 * current one.
 */
using UnityEngine;

public class CAssetBullet : MonoBehaviour
{
    CGlobalVar.EDirection m_Direction;
    float m_Velocity;
    /// <summary>
    /// Last grid cell the bullet was in; Update reads its indices, so SetParams must set it first.
    /// </summary>
    CCell m_Cell;

    //---------------------
    private void Awake()
    {
        // Hidden is the idle state; Reset hides it the same way.
        gameObject.SetActive(false);
    }
    private void Start()
    {
    }

    //---------------------
    public void SetParams(Vector2 Pos, float Size, CGlobalVar.EDirection Dir, float Velocity)
    {
        m_Direction = Dir;
        m_Velocity = Velocity;
        // Rotating about Vector3.back turns local up toward Dir, which the local-space Translate
        // in Update relies on.
        transform.SetPositionAndRotation(Pos, Quaternion.AngleAxis(CGlobalVar.DirectionToAngle(m_Direction), Vector3.back));
        RectTransform Rect = gameObject.transform as RectTransform;
        Rect.sizeDelta = new Vector2(Size, Size);
        m_Cell = CGlobalVar.m_Level.m_UICanvasGrid.GetCell(Pos);

    }

    public void Reset()
    {
        gameObject.SetActive(false);
    }

    //---------------------
    public bool CheckCollision(CAsset Asset)
    {
        Vector2Int Cell = Asset.GetCell();
        // A null cell means the asset lies off the grid, so it counts as no hit.
        CCell AssetCell = CGlobalVar.m_Level.m_UICanvasGrid.GetCell(Cell.x, Cell.y);
        if (AssetCell == null)
        {
            return false;
        }

        RectTransform Rect1 = gameObject.transform as RectTransform;
        RectTransform Rect2 = AssetCell.m_gameObject.transform as RectTransform;

        return Helpers.rectOverlaps(Rect1, Rect2);
    }


    //---------------------
    private void Update()
    {
        //move
        // Translate works in local space, so this moves along the firing direction at m_Velocity
        // units per second.
        this.transform.Translate(Vector3.up * m_Velocity * Time.deltaTime);

        // deactivate if parent not overlap anymore
        RectTransform RectChild = gameObject.transform as RectTransform;
        RectTransform RectParent = transform.parent as RectTransform;
        // The parent rect bounds the bullet; once they stop overlapping the bullet is gone.
        if (!Helpers.rectOverlaps(RectChild, RectParent))
        {
            gameObject.SetActive(false);
            return;
        }

        //check collision with the level assets
        if (CGlobalVar.m_Level.CheckBulletCollision(this))
        {
            gameObject.SetActive(false);
            return;
        }

        CCell CurrentCell = CGlobalVar.m_Level.m_UICanvasGrid.GetCell(transform.position);
        if (CurrentCell == null)
        {
            return;
        }

        // The wall test runs only when the bullet enters a new cell, once per crossing.
        if (CurrentCell.m_i != m_Cell.m_i ||
            CurrentCell.m_j != m_Cell.m_j)
        {
            //cell different, check if wall between should cut the bullet
            if (CGlobalVar.m_Level.IsWallBetween(new Vector2Int(m_Cell.m_i, m_Cell.m_j), new Vector2Int(CurrentCell.m_i, CurrentCell.m_j), true))
            {
                gameObject.SetActive(false);
            }

            // change cell
            m_Cell = CurrentCell;
        }

    }
}
