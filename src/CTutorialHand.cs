 /*
  * Drives an animated hand that shows the player the next step in a level. A coroutine chooses a
  * target, glides the hand to it, and then replays a touch animation until the level shows that
  * the step is done. Targets follow a fixed priority: first an order placed wrongly, then the
  * selected order's solution cell, then the object named ButtonRun. SelectNextAction writes the
  * action fields, IsCurrentActionCompleted reads them, and the coroutine acts on them. Init must
  * run once before Reinit does anything.
  */
 using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CTutorialHand : MonoBehaviour
{
    enum EAction
    {
        None,
        MoveToPoint,
        AnimTouchCell,
        AnimTouchCellRemoveOrder,
        AnimTouchButtonRun,
    }

    Animator        m_Animator;
    int             m_AnimTouch;
    CLevel          m_Level;
    Vector3         m_InitialPosition;
    bool            m_Initialized;
    /// <summary>
    /// Action state shared by selection, completion checks and the coroutine;
    /// m_CurrentSelectedOrder is the order the current action concerns, and the completion tests
    /// compare the level state against it.
    /// </summary>
    EAction         m_CurrentAction = EAction.None;
    Vector2         m_CurrentTarget;
    Vector2         m_CurrentActionStartingPos;
    float           m_CurrentActionElapsedTime = 0;
    float           m_CurrentActionTotalTime = 1;
    COrder          m_CurrentSelectedOrder = null;
    /// <summary>
    /// Pause, in seconds, inserted after every new action is chosen, so the player sees where the
    /// hand is heading.
    /// </summary>
    public  float   m_TimeBeforeAnimation = 0.0f;

    IEnumerator     m_BehaviorCoroutine = null;

	// Use this for initialization
	void Awake () {
        m_Animator = GetComponent <Animator > ();
        // The state name is hashed once here so each Play call can use the integer id.
        m_AnimTouch = Animator.StringToHash("HandTouch");
	}

    /// <summary>
    /// Records the current position as the home spot used by Reinit. It then restarts the behavior
    /// coroutine, stopping any running one first so two coroutines never drive the hand together.
    /// </summary>
    public void Init(CLevel Level)
    {
        m_Level = Level;
        m_InitialPosition = gameObject.transform.position;
        m_Initialized = true;

        if (null != m_BehaviorCoroutine)
        {
            StopCoroutine(m_BehaviorCoroutine);
        }
        m_BehaviorCoroutine = BehaviorCoroutine();
        StartCoroutine(m_BehaviorCoroutine);
    }

    /// <summary>
    /// Puts the hand back at the home spot stored by Init and restarts selection from None. It
    /// returns early before Init, while m_Level is still unset.
    /// </summary>
    public void Reinit()
    {
        if (!m_Initialized)
            return;

        m_CurrentAction = EAction.None;
        transform.SetPositionAndRotation(m_InitialPosition, Quaternion.identity);
        if (null != m_BehaviorCoroutine)
        {
            StopCoroutine(m_BehaviorCoroutine);
        }
        m_BehaviorCoroutine = BehaviorCoroutine();
        StartCoroutine(m_BehaviorCoroutine);
    }

    /// <summary>
    /// Fills the action fields by priority and returns false only when there is no incorrect order,
    /// no selected order and no ButtonRun object. If the hand is more than 1 unit from the chosen
    /// target it gets MoveToPoint; otherwise it gets the matching touch action.
    /// </summary>
    bool SelectNextAction()
    {
        COrder      OrderToRemove = m_Level.GetFirstIncorrectOrder();
        // Removing first incorrect order action ?
        if (null != OrderToRemove)
        {
            Vector2 OrderPos = m_Level.m_UICanvasGrid.GetCellPosition(OrderToRemove.GetCurrentCell());
            Vector2 DistanceToOrder = new Vector2(transform.position.x, transform.position.y) - OrderPos;
            if (DistanceToOrder.magnitude > 1)
            {
                m_CurrentAction = EAction.MoveToPoint;
                m_CurrentActionStartingPos = transform.position;
                m_CurrentTarget = OrderPos;
                m_CurrentActionElapsedTime = 0;
                m_CurrentSelectedOrder = OrderToRemove;
                // Gives a fixed speed of 500 units per second; for example, a target 250 units
                // away takes 250 / 500 = 0.5 s. The distance is above 1 here, so the duration is
                // never zero.
                m_CurrentActionTotalTime = DistanceToOrder.magnitude / 500;
                return true;
            }
            else
            {
                m_CurrentAction = EAction.AnimTouchCellRemoveOrder;
                m_CurrentActionElapsedTime = 0;
                m_CurrentSelectedOrder = OrderToRemove;
                return true;
            }
        }
        // Putting selected order action ?
        COrder SelectedOrder = m_Level.GetSelectedOrder();
        if (null != SelectedOrder)
        {
            Vector2 CellPos = m_Level.m_UICanvasGrid.GetCellPosition(SelectedOrder.m_Data.m_SolutionCell);
            // If there is already a correct order on the cell
            COrder OtherOrder = m_Level.GetOrderPutOnCell(SelectedOrder.m_Data.m_SolutionCell);
            // When an order of the same type and direction already sits on this solution cell, the
            // hand points instead at the cell named by that order's own solution.
            if (null != OtherOrder && OtherOrder.m_Data.m_Type==SelectedOrder.m_Data.m_Type && OtherOrder.m_Data.m_Direction == SelectedOrder.m_Data.m_Direction)
            {
                CellPos = m_Level.m_UICanvasGrid.GetCellPosition(OtherOrder.m_Data.m_SolutionCell);
            }
            Vector2 DistanceToCell = new Vector2(transform.position.x, transform.position.y) - CellPos;
            if (DistanceToCell.magnitude > 1)
            {
                m_CurrentAction = EAction.MoveToPoint;
                m_CurrentActionStartingPos = transform.position;
                m_CurrentTarget = CellPos;
                m_CurrentActionElapsedTime = 0;
                m_CurrentSelectedOrder = SelectedOrder;
                m_CurrentActionTotalTime = DistanceToCell.magnitude / 500;
                return true;
            }
            else
            {
                m_CurrentAction = EAction.AnimTouchCell;
                m_CurrentActionElapsedTime = 0;
                m_CurrentSelectedOrder = SelectedOrder;
                return true;
            }
        }
        // Action on Run
        GameObject ButtonRun = GameObject.Find("ButtonRun");
        if (null != ButtonRun)
        {
            // The cast to Vector2 drops z, so depth differences between hand and button are
            // ignored by the 1 unit test.
            if (((Vector2)(transform.position - ButtonRun.transform.position)).magnitude > 1)
            {
                m_CurrentAction = EAction.MoveToPoint;
                m_CurrentActionStartingPos = transform.position;
                m_CurrentTarget = ButtonRun.transform.position;
                m_CurrentActionElapsedTime = 0;
                m_CurrentSelectedOrder = null;
                m_CurrentActionTotalTime = ((Vector2)(transform.position - ButtonRun.transform.position)).magnitude / 500;
                return true;
            }
            else
            {
                m_CurrentAction = EAction.AnimTouchButtonRun;
                m_CurrentActionElapsedTime = 0;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A move ends within 1 unit of the target, and a removal ends once the order is back in Bank
    /// status. A cell touch ends when the level's selected order changes, and a Run touch never
    /// ends by itself. None counts as completed so the first loop iteration selects an action.
    /// </summary>
    bool IsCurrentActionCompleted()
    {
        if (EAction.MoveToPoint == m_CurrentAction)
        {
            Vector2 DistanceToTarget = new Vector2(transform.position.x, transform.position.y) - m_CurrentTarget;
            if (DistanceToTarget.magnitude > 1)
            {
                return false;
            }
            return true;
        }
        else if (EAction.AnimTouchCellRemoveOrder == m_CurrentAction)
        {
            if (m_CurrentSelectedOrder.GetStatus() == COrder.EStatus.Bank)
            {
                return true;
            }
            return false;
        }
        else if (EAction.AnimTouchCell == m_CurrentAction)
        {
            COrder SelectedOrder = m_Level.GetSelectedOrder();
            if (SelectedOrder != m_CurrentSelectedOrder)
            {
                return true;
            }
            return false;
        }
        else if (EAction.AnimTouchButtonRun == m_CurrentAction)
        {
            // Run animation is attached to currentorder, we remain on action until we change order
            return false;
        }
        return true;
    }


    IEnumerator BehaviorCoroutine()
    {
        while (true)
        {
            // Select next action
            if (IsCurrentActionCompleted())
            {
                if (!SelectNextAction())
                {
                    yield return 0;
                }
                // Wait a few seconds so that the player can see where we are going
                yield return new WaitForSeconds(m_TimeBeforeAnimation);
            }
            
            if (EAction.MoveToPoint == m_CurrentAction)
            {
                // Vector2.Lerp clamps t to [0, 1], so once the time is exceeded the hand sits
                // exactly on the target and passes the completion test. Assigning a Vector2 sets z
                // to 0. Elapsed time grows after the move, so the first frame stays at the start.
                transform.position = Vector2.Lerp(m_CurrentActionStartingPos, m_CurrentTarget, m_CurrentActionElapsedTime / m_CurrentActionTotalTime);
                m_CurrentActionElapsedTime += Time.deltaTime;
                yield return 0;
            }
            else if (EAction.AnimTouchCell == m_CurrentAction
                || EAction.AnimTouchCellRemoveOrder == m_CurrentAction
                || EAction.AnimTouchButtonRun == m_CurrentAction)
            {
                // Plays the clip once, then polls every 0.1 s for at most 20 polls (about 2 s)
                // before replaying, and leaves as soon as the action completes.
                while (!IsCurrentActionCompleted())
                {
                    // start animation
                    m_Animator.Play(m_AnimTouch, 0, 0);
                    AnimatorClipInfo[] CurrentClipInfo = m_Animator.GetCurrentAnimatorClipInfo(0);
                    yield return new WaitForSeconds(CurrentClipInfo[0].clip.length);

                    // after having shown the animation once, we loop in idle mode over currentaction until it is completed or we wait too much
                    for (int i=0; i<20 && !IsCurrentActionCompleted(); ++i)
                    {
                        yield return new WaitForSeconds(0.1f);
                    }
                }
                // Returns to the top, where the completed action leads to a new selection.
                continue;
            }
        }
    }

  
}
