/*
 * Defines a draggable UI order piece and its plain data. An order starts in a bank. DragStart
 * lifts it onto the main canvas, DragUpdate moves it with the pointer and tints it red over a grid
 * cell that refuses orders, and DragStop either snaps it onto an accepting cell or returns it to
 * the bank slot saved by Init. The status field gates each step, so calls must go DragStart,
 * DragUpdate, DragStop, and a call in the wrong state returns false. CGlobalVar supplies the
 * canvas scale, the current level's grid and the audio controller.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plain data that Init copies field by field into each COrder's own instance, so the caller's
/// object is never shared.
/// </summary>
public class COrderData
{
    public COrder.EType             m_Type;
    public CGlobalVar.EDirection    m_Direction;
    public Vector2Int               m_SolutionCell;

    //__________________________________________________________________________
    public COrderData()
    {
    }
}

public class COrder : MonoBehaviour
{
    //__________________________________________________________________________
    public enum EStatus
    {
        /// <summary>
        /// Flow: Bank to Dragged in DragStart, then Dragged to Set on an accepting cell or back to
        /// Bank in DragStop; a Set order can be dragged again.
        /// </summary>
        Undef,
        Bank,
        Dragged,
        Set
    };

    public enum EType
    {
        Undef,
        SetDirection,           // simple red arrow
        SetDirectionBlue,       // blue arrow able to support a stack of purple block
        SetDirectionRed,        // red arrow used by catapult launcher
        SetDirectionGreen,
        SetDirectionForced,     // forced direction, non-movable, must be handled by rocket
        Shoot,                  // order shoot
        SetDirectionBlueJump
    };

    //__________________________________________________________________________
    
    private EStatus                 m_Status = EStatus.Bank;
    public COrderData               m_Data;
    /// <summary>
    /// Centre in the same space as transform.position; it is kept equal to the transform after
    /// every move, and IsInside tests against it.
    /// </summary>
    public Vector2                  m_CenterPosition;
    /// <summary>
    /// In the bank this is the unscaled size and sizeDelta gets it times the canvas scale factor;
    /// on a cell it is 0.8 of the cell size and is written to sizeDelta unscaled.
    /// </summary>
    private Vector2                 m_Size;
    private Vector2Int              m_Cell;
    private GameObject              m_MainCanvasUI;
    private GameObject              m_Bank;

    /// <summary>
    /// Saved once by Init so SendBackToBank can restore the original bank slot and size after any
    /// number of moves.
    /// </summary>
    private Vector2                 m_InitialCenterPosition;
    private Vector2                 m_InitialSize;

    /// <summary>
    /// Pointer and order positions captured at DragStart; DragUpdate moves the order by the
    /// pointer's offset from the first.
    /// </summary>
    private Vector2                 m_DragAndDropMouseStartingPoint;
    private Vector2                 m_DragAndDropOrderStartingPoint;

    private bool                    m_AlreadyHinted;

    //__________________________________________________________________________
    void Awake()
    {
        // Creating the data here, in Awake, gives Init an instance to copy into before anything
        // else uses m_Data.
        m_Data = new COrderData();
        m_Cell = Vector2Int.zero;
    }

    //__________________________________________________________________________
    // Getter / Setter

    public GameObject GetBank()
    {
        return m_Bank;
    }

    public EStatus GetStatus()
    {
        return m_Status;
    }

    public Vector2Int GetCurrentCell()
    {
        return m_Cell;
    }

    public bool AlreadyHinted()
    {
        return m_AlreadyHinted;
    }

    public void AlreadyHinted(bool Hinted)
    {
        m_AlreadyHinted = Hinted;
    }

    //__________________________________________________________________________
    public void Init(COrderData Data, EStatus Status, Vector2 Position, Vector2 Size, GameObject MainCanvasUI, GameObject Bank)
    {
        m_Data.m_Type = Data.m_Type;
        m_Data.m_Direction = Data.m_Direction;
        m_Data.m_SolutionCell = Data.m_SolutionCell;
        m_Status = Status;
        m_CenterPosition = Position;
        m_Size = Size;
        m_MainCanvasUI = MainCanvasUI;
        m_Bank = Bank;

        // The cast requires the object to carry a RectTransform; the size is scaled by the canvas
        // factor while the position is used as given.
        RectTransform Transform = (RectTransform) this.gameObject.transform;
        Transform.sizeDelta = m_Size * CGlobalVar.m_CanvasScaleFactor;
        Transform.position = m_CenterPosition;

        m_InitialCenterPosition = m_CenterPosition;
        m_InitialSize = m_Size;
    }

    //__________________________________________________________________________
    public bool IsInside(Vector2 V)
    {
        // Half extents with inclusive edges: centre (100,50) and size (40,20) accept x from 80 to
        // 120 and y from 40 to 60, so (120,60) is inside.
        float width = m_Size.x / 2.0f;
        float height = m_Size.y / 2.0f;

        if (V.x >= (m_CenterPosition.x - width) && V.x <= (m_CenterPosition.x + width) &&
            V.y >= (m_CenterPosition.y - height) && V.y <= (m_CenterPosition.y + height))
        {
            return true;
        }

        return false;
    }

    //__________________________________________________________________________
    public bool DragStart(Vector2 DragAndDropMouseStartingPoint)
    {
        // Only a banked or placed order may start a drag; calling again during a drag returns
        // false.
        if ((m_Status != EStatus.Bank) && (m_Status != EStatus.Set))
            return false;

        if (m_Data.m_Type == EType.SetDirectionForced)
            return false;       // we cannot move forced direction

        m_Status = EStatus.Dragged;
        m_DragAndDropMouseStartingPoint = DragAndDropMouseStartingPoint;
        // Keeping both start points lets the order move by the pointer's offset, so it does not
        // jump to centre itself under the pointer.
        m_DragAndDropOrderStartingPoint = m_CenterPosition;

        this.gameObject.transform.SetParent(m_MainCanvasUI.transform);        

        return true;
    }

    //__________________________________________________________________________
    public bool DragUpdate(Vector2 MousePosition)
    {
        if (m_Status != EStatus.Dragged)
            return false;

        // Example: pointer start (10,10), order start (100,100), pointer now (30,5): delta is
        // (20,-5) and the centre becomes (120,95).
        Vector2 delta = MousePosition - m_DragAndDropMouseStartingPoint;
        m_CenterPosition = m_DragAndDropOrderStartingPoint + delta;
        this.gameObject.transform.position = m_CenterPosition;

        // The cell lookup uses the pointer, not the order's centre; a null cell means the pointer
        // is off the grid, so the order stays white.
        CCell gridCell = CGlobalVar.m_Level.m_UICanvasGrid.GetCell(MousePosition);
        if ((null != gridCell) && (false == gridCell.CanReceiveOrder()))
        {
            // mouse is over a grid cell but cell can't receive orders
            SetColor(new Color32(255, 100, 100, 255));
        }
        else
        {
            SetColor(Color.white);
        }

        return true;
    }

    //__________________________________________________________________________
    // set Color of the object
    private void SetColor(Color32 col)
    {
        Image image = this.gameObject.GetComponent<Image>();
        if (null != image)
        {
            image.color = col;
        }
    }

    //__________________________________________________________________________
    public void PutOnCell(CCell GridCell)
    {
        if (null == GridCell)
            return;

        // Snaps to the cell's centre and shrinks to 80% of it, e.g. a 100 by 100 cell gives 80 by
        // 80, without the canvas scale factor used in the bank.
        m_CenterPosition = GridCell.m_gameObject.transform.position;
        this.gameObject.transform.position = m_CenterPosition;
        m_Size = GridCell.m_Size * 0.8f;
        RectTransform Transform = (RectTransform)this.gameObject.transform;
        Transform.sizeDelta = m_Size;

        this.gameObject.transform.SetParent(GridCell.m_gameObject.transform);

        m_Status = EStatus.Set;
        // The cell's m_i and m_j are stored as x and y; IsOnCell compares against them.
        m_Cell.x = GridCell.m_i;
        m_Cell.y = GridCell.m_j;
    }

    //__________________________________________________________________________
    public void SendBackToBank()
    {
        // Restores everything Init saved, reparents under the bank and clears the hint flag;
        // m_Cell keeps the last cell.
        m_Status = EStatus.Bank;
        m_CenterPosition = m_InitialCenterPosition;
        this.gameObject.transform.position = m_CenterPosition;
        m_Size = m_InitialSize;
        RectTransform Transform = (RectTransform)this.gameObject.transform;
        Transform.sizeDelta = m_Size * CGlobalVar.m_CanvasScaleFactor;

        this.gameObject.transform.SetParent(m_Bank.transform);

        AlreadyHinted(false);
    }

    //__________________________________________________________________________
    public bool DragStop(CCell GridCell)
    {
        if (m_Status != EStatus.Dragged)
            return false;

        // Clears any red tint left by DragUpdate before the order lands.
        SetColor(Color.white);

        // A drop off the grid (null cell) or on a refusing cell goes back to the bank; only a
        // successful placement plays the sound.
        if ((null != GridCell) && GridCell.CanReceiveOrder())
        {
            // we put the order in the Order Grid
            PutOnCell(GridCell);
            CGlobalVar.m_AudioController.PlaySoundFX(CAudioController.ESound.OrderPut);
        }
        else
        {
            // we deny order and send it back to bank
            SendBackToBank();
        }

        // The bank count is refreshed in both outcomes, because the order either left its bank or
        // returned to it.
        CGlobalVar.m_Level.UpdateBankNumber(m_Bank);

        return true;
    }

    //__________________________________________________________________________
    public bool IsOnCell(Vector2Int cell)
    {
        // The status check matters because SendBackToBank does not reset m_Cell, so a banked order
        // still holds its last cell.
        if (m_Status != EStatus.Set)
            return false;

        if ((m_Cell.x == cell.x) && (m_Cell.y == cell.y))
            return true;

        return false;
    }
}
