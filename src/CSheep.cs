/*
 * Moves one sheep cell by cell across a level grid. PreInit stores its type, start cell and
 * direction, Init binds it to the grid and level and places it, and Run starts it moving. Each
 * Update moves the sheep, either in a straight run or in a two-cell jump, then asks the grid which
 * cell its position falls in. Entering a new cell checks walls and hostages or farmers, and
 * crossing that cell's center handles the exit, bad-guy fire, orders, holes and water. Deaths go
 * through OnDie, which reports to the level, and Reset puts the sheep back on its start cell so it
 * can run again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// -----------------------------------------------
public class CSheep : MonoBehaviour
{
    public enum EStatus
    {
        Idle,
        Running,
        Jumping,
        Dead,
        Completed,
    };

    public enum EType
    {
        Undef = 0,      // Don't affect the sheep behaviour
        Green,
        Blue,
        Red,
    };

    enum EAnim
    {
        Idle,
        Run,
    };

    enum EDeath
    {
        OutOfWorld,
        WallCollision,
        ShotByBadguy,
        DownTheHole,
        DownInTheWater,
    }

    /// <summary>
    /// Update does nothing until Init has set this, so the grid and level references exist before
    /// any movement or lookup.
    /// </summary>
    bool m_Ready = false;
    /// <summary>
    /// Decides which orders and special actions apply: green sheep shoot, blue sheep jump, and red
    /// sheep break walls and push farmers from behind.
    /// </summary>
    EType m_Type = EType.Green;
    CGlobalVar.EDirection m_InitialDirection;
    Vector2Int m_InitialCell;
    CGlobalVar.EDirection m_Direction;
    Vector2Int m_Cell;
    Vector2Int m_PreviousCell;
    /// <summary>
    /// Only a default; Init replaces it with a speed derived from the cell size.
    /// </summary>
    float m_Velocity = 170f;
    EStatus m_Status = EStatus.Idle;

    /// <summary>
    /// Set once the sheep passes the center of its current cell along its direction, and cleared on
    /// entering a new cell, so center handling (exit, shots, orders, holes) runs once per cell.
    /// </summary>
    bool m_CellMiddleReached = false;
    /// <summary>
    /// Time spent running past the exit; OnExitReached clears it and Update stops moving the sheep
    /// once it covers the run-off distance.
    /// </summary>
    float m_TimeAfterCompletion = 0f;

    CCanvasGrid m_Grid;
    CLevel m_Level;
    CSheepShadow m_Shadow;

    // Sheep jump
    Vector2Int m_JumpTargetCell;
    /// <summary>
    /// Time.time when the jump began; the jump ends once the elapsed time reaches m_JumpDuration.
    /// </summary>
    float m_JumpInitialTime;
    float m_JumpDuration;
    Vector2 m_JumpGravity;
    /// <summary>
    /// Accumulated jump displacement; only its y part is read, as a height that drives the sheep's
    /// scale.
    /// </summary>
    Vector2 m_JumpLastPosition;
    /// <summary>
    /// The x part is forward speed along the sheep's local up axis, and the y part is the vertical
    /// speed of a height that is shown only through scale.
    /// </summary>
    Vector2 m_JumpInstantVelocity;
    /// <summary>
    /// Downward acceleration applied to the vertical part of the jump velocity, in the same units
    /// as m_Velocity per second.
    /// </summary>
    readonly float m_JumpGravityConstant = 1070f;
    float m_JumpInitialVelocityY;


    //Animation
    Animator m_Animator;
    /// <summary>
    /// Animator state hashes, filled in Start only when an Animator is present.
    /// </summary>
    int m_AnimIdle;
    int m_AnimDeath;

    int m_AnimRunUp;
    int m_AnimRunRight;
    int m_AnimRunDown;
    int m_AnimRunLeft;

    int m_AnimKoUp;
    int m_AnimKoRight;
    int m_AnimKoDown;
    int m_AnimKoLeft;






    // Constructor ------------------------------------------
    // ------------------------------------------------------
    void Start()
    {
        // The clip names used here are the green-sheep ones, and they are loaded whatever the
        // sheep's type.
        m_Animator = GetComponent<Animator>();
        if (m_Animator)
        {
            m_AnimIdle = Animator.StringToHash("Idle");

            m_AnimRunUp = Animator.StringToHash("SheepGreenRunUp");
            m_AnimRunRight = Animator.StringToHash("SheepGreenRunRight");
            m_AnimRunDown = Animator.StringToHash("SheepGreenRunDown");
            m_AnimRunLeft = Animator.StringToHash("SheepGreenRunLeft");

            m_AnimDeath = Animator.StringToHash("SheepGreenDeath");

            m_AnimKoUp = Animator.StringToHash("SheepGreenKoUp");
            m_AnimKoRight = Animator.StringToHash("SheepGreenKoRight");
            m_AnimKoDown = Animator.StringToHash("SheepGreenKoDown");
            m_AnimKoLeft = Animator.StringToHash("SheepGreenKoLeft");
        }
    }

    // Accessors --------------------------------------------
    // ------------------------------------------------------
    public EStatus GetStatus()
    {
        return m_Status;
    }
    public Vector2Int GetInitialCell()
    {
        return m_InitialCell;
    }
    public CGlobalVar.EDirection GetDirection()
    {
        return m_Direction;
    }
    public float GetVelocity()
    {
        return m_Velocity;
    }


    // Utils ------------------------------------------------
    // ------------------------------------------------------
    void SetPositionAndOrientation()
    {
        // Snaps the sheep to its cell's center and rotates it about -Z by the direction's angle;
        // since running translates along local up, this rotation sets the direction of travel.
        transform.SetPositionAndRotation(m_Grid.GetCellPosition(m_Cell), Quaternion.AngleAxis(CGlobalVar.DirectionToAngle(m_Direction), Vector3.back));
    }

    /// <summary>
    /// Only Run has an effect; it restarts the directional run clip at time 0 on layer 0, and any
    /// other value plays nothing.
    /// </summary>
    void SetAnim(EAnim Anim)
    {
        if (Anim == EAnim.Run)
        {
            switch (m_Direction)
            {
                case CGlobalVar.EDirection.Top:
                    m_Animator.Play(m_AnimRunUp, 0, 0f);
                    break;
                case CGlobalVar.EDirection.Right:
                    m_Animator.Play(m_AnimRunRight, 0, 0f);
                    break;
                case CGlobalVar.EDirection.Down:
                    m_Animator.Play(m_AnimRunDown, 0, 0f);
                    break;
                case CGlobalVar.EDirection.Left:
                    m_Animator.Play(m_AnimRunLeft, 0, 0f);
                    break;
            }
        }
    }

    public void SetShadow (CSheepShadow Shadow)
    {
        m_Shadow = Shadow;
    }

    // Methods ----------------------------------------------
    // ------------------------------------------------------
    public void PreInit(EType Type, CGlobalVar.EDirection InitialDirection, Vector2Int InitialCell)
    {
        m_Type = Type;
        m_InitialDirection = InitialDirection;
        m_InitialCell = InitialCell;
    }
    public void Init(CCanvasGrid Grid, CLevel Level, float CellSize)
    {
        m_Grid = Grid;
        m_Level = Level;
        
        m_CellMiddleReached = false;
        // Speed is 2.5 cells per second in unscaled units; for example CellSize 80 with scale
        // factor 2 gives 40 × 2.5 = 100 per second.
        m_Velocity = (CellSize / CGlobalVar.m_CanvasScaleFactor) * 2.5f;

        // Local scale is reset after reparenting so the sheep starts unscaled under the layer; the
        // jump code later scales it relative to 1.
        transform.SetParent(Level.m_LayerSheep.transform);
        transform.localScale = Vector3.one;
        m_PreviousCell = m_Cell = m_InitialCell;
        m_Direction = m_InitialDirection;
        SetPositionAndOrientation();
        RectTransform MyRT = transform as RectTransform;
        // The sprite is sized to one cell, divided by the canvas scale factor to match the
        // unscaled canvas units.
        MyRT.sizeDelta = new Vector2(CellSize, CellSize) / CGlobalVar.m_CanvasScaleFactor;

        // Shadow - follows the sheep
        if (m_Shadow)
        {
            m_Shadow.transform.SetParent(Level.m_LayerShadows.transform);
            // The shadow gets the same scale and cell-sized reference size; CSheepShadow uses that
            // size for its vertical offset.
            m_Shadow.Init(transform.localScale, (new Vector2(CellSize, CellSize)) / CGlobalVar.m_CanvasScaleFactor);
        }

        m_Ready = true;
    }

    void Update()
    {
        if (!m_Ready)
        {
            return;
        }

        bool CellChanged = false;

        // Jump?
        if (m_Status == EStatus.Jumping)
        {
            // Elapsed jump time, compared below with m_JumpDuration to end the jump.
            float time = Time.time - m_JumpInitialTime;
            float dt = Time.deltaTime;
            // The step uses the velocity from before gravity is applied, a simple explicit
            // integration per frame.
            Vector2 disp = m_JumpInstantVelocity * dt;
            m_JumpInstantVelocity = m_JumpInstantVelocity - m_JumpGravity * dt;
            // Only the forward component moves the transform along local up; the vertical
            // component never moves it and is shown as growth instead.
            transform.Translate(new Vector3(0f, disp.x, 0f));
            m_JumpLastPosition += disp;

            // Peak height is v²/(2g); for example vY 428 and g 1070 give 183184 / 2140 = 85.6, so
            // the scale reaches +0.6 (1.6×) at the top of the arc.
            float jumpMaxHeight = m_JumpInitialVelocityY * m_JumpInitialVelocityY / 2 / m_JumpGravityConstant;
            float scale = (0.6f * m_JumpLastPosition.y) / jumpMaxHeight;
            transform.localScale = new Vector3(1.0f + scale, 1.0f + scale, 1.0f);

            // On landing the sheep snaps to the target cell's center with unit scale and resumes
            // running; CellChanged forces the cell-entry checks below to run for the landing cell
            // even if the grid lookup matches m_Cell.
            if (time >= m_JumpDuration)
            {
                CellChanged = true;
                m_Cell = m_JumpTargetCell;
                transform.localScale = Vector3.one;
                SetPositionAndOrientation();
                m_CellMiddleReached = false;
                SetStatus(EStatus.Running);
            }
        }
        else if (m_Status == EStatus.Running)
        {
            // Run
            transform.Translate(Vector3.up * m_Velocity * Time.deltaTime);
        }

        if (m_Status == EStatus.Completed)
        {
            // Keep running a little past the exit
            m_TimeAfterCompletion += Time.deltaTime;
            // Run-off distance is 1.5 cell pitches (cell plus gap) scaled by the canvas factor;
            // for example pitch 80 and factor 1 give 120, which takes 0.6 s at speed 200.
            float distance = (1.5f * (m_Grid.GetSpaceBetweenCells () + m_Grid.GetCellSize())) * CGlobalVar.m_CanvasScaleFactor;
            float maxTime = distance / m_Velocity;
            if (m_TimeAfterCompletion < maxTime)
            {
                // Run
                transform.Translate(Vector3.up * m_Velocity * Time.deltaTime);
            }
        }

        //
        // Collider check ...
        //
        if (m_Status == EStatus.Running || m_Status == EStatus.Jumping)
        {
            CCell CurrentCell = m_Grid.GetCell(transform.position);
            // A position the grid maps to no cell means the sheep has left the board.
            if (CurrentCell == null)
            {
                OnDie(EDeath.OutOfWorld);
            }
            else
            if (CurrentCell.m_i != m_Cell.x || CurrentCell.m_j != m_Cell.y || CellChanged)
            {
                m_PreviousCell = m_Cell;
                m_Cell.x = CurrentCell.m_i;
                m_Cell.y = CurrentCell.m_j;
                m_CellMiddleReached = false;

                // Wall here?
                if (m_Level.IsWallBetween(m_PreviousCell, m_Cell, true) && !BreakWall(m_PreviousCell, m_Cell))
                {
                    OnDie(EDeath.WallCollision);
                }
                else
                {
                    // Assets put here?
                    CAsset A = m_Level.GetAssetPutOnCell(m_Cell);
                    if (A)
                    {
                        switch (A.m_Data.m_Type)
                        {
                            // A sheep in mid-jump does not rescue the hostage it passes over.
                            // Landing sets Running before this check, so a hostage on the landing
                            // cell is rescued.
                            case CAsset.EType.Hostage:
                                if (m_Status != EStatus.Jumping)
                                {
                                    A.OnSaved();
                                    m_Level.UpdateRescuedHostagesCount();
                                }
                                break;

                            case CAsset.EType.BadFarmer:
                                // Only a red sheep coming from behind pushes the farmer; the
                                // result is ignored and otherwise nothing happens here.
                                KillBadGuyFromBehind(A);
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
            else if (!m_CellMiddleReached)
            {
                // Stepping inside the cell
                switch (m_Direction)
                {
                    // Top is +y and Right is +x, so moving that way means the position grows past
                    // the center; Down and Left compare the other way.
                    case CGlobalVar.EDirection.Top:
                        if (transform.position.y >= CurrentCell.m_CenterPosition.y)
                        {
                            m_CellMiddleReached = true;
                        }
                        break;
                    case CGlobalVar.EDirection.Right:
                        if (transform.position.x >= CurrentCell.m_CenterPosition.x)
                        {
                            m_CellMiddleReached = true;
                        }
                        break;
                    case CGlobalVar.EDirection.Down:
                        if (transform.position.y <= CurrentCell.m_CenterPosition.y)
                        {
                            m_CellMiddleReached = true;
                        }
                        break;
                    case CGlobalVar.EDirection.Left:
                        if (transform.position.x <= CurrentCell.m_CenterPosition.x)
                        {
                            m_CellMiddleReached = true;
                        }
                        break;

                    default:
                        break;
                }

                // From here on everything happens once per cell, at its center.
                if (m_CellMiddleReached)
                {
                    if (CurrentCell.m_Type == CCell.ECellType.Exit)
                    {
                        OnExitReached();
                    }
                    else
                    {
                        // A sheep shot here takes no order on this cell.
                        if (m_Status != EStatus.Jumping && m_Level.BadguyCanShootHere (m_Cell))
                        {
                            OnDie(EDeath.ShotByBadguy);
                        }

                        // Orders put here?
                        COrder O = m_Level.GetOrderPutOnCell(m_Cell);
                        if (O && m_Status != EStatus.Jumping && m_Status != EStatus.Dead)
                        {
                            switch (O.m_Data.m_Type)
                            {
                                // The plain and forced direction orders are handled the same way
                                // and apply to every type; the colored ones apply only to a sheep
                                // of that color.
                                case COrder.EType.SetDirection:
                                    ExecuteOrderSetDirection(CurrentCell, O, EType.Undef);
                                    break;
                                case COrder.EType.SetDirectionForced:
                                    ExecuteOrderSetDirection(CurrentCell, O, EType.Undef);
                                    break;
                                case COrder.EType.SetDirectionGreen:
                                    ExecuteOrderSetDirection(CurrentCell, O, EType.Green);
                                    break;
                                case COrder.EType.SetDirectionBlue:
                                    ExecuteOrderSetDirection(CurrentCell, O, EType.Blue);
                                    break;
                                case COrder.EType.SetDirectionRed:
                                    ExecuteOrderSetDirection(CurrentCell, O, EType.Red);
                                    break;
                                case COrder.EType.SetDirectionBlueJump:
                                    ExecuteOrderSetDirectionJump(CurrentCell, O);
                                    break;
                                case COrder.EType.Shoot:
                                    ExecuteOrderShoot();
                                    break;
                                default:
                                    break;
                            }
                        }

                       // Assets put here?
                        CAsset A = m_Level.GetAssetPutOnCell(m_Cell);
                        if (A)
                        {
                            switch (A.m_Data.m_Type)
                            {
                                case CAsset.EType.Hole:
                                    if (m_Status != EStatus.Jumping)
                                    {
                                        OnDie(EDeath.DownTheHole);
                                    }
                                    break;
                                case CAsset.EType.Water1:
                                case CAsset.EType.Water2:
                                case CAsset.EType.Water3:
                                case CAsset.EType.Water4:
                                    if (m_Status != EStatus.Jumping)
                                    {
                                        OnDie(EDeath.DownInTheWater);
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
        }
        else if (m_Status == EStatus.Dead)
        {

        }
    }

    /// <summary>
    /// Only the stored status changes; animation and movement are started by the callers.
    /// </summary>
    void SetStatus(EStatus NewStatus)
    {
        // Ensure that the status change is unique
        if (m_Status == NewStatus)
        {
            return;
        }
        else
        {
            m_Status = NewStatus;
        }
    }

    /// <summary>
    /// Reactivates the sheep and its shadow, since hole and water deaths deactivate it, and returns
    /// it to Idle on its start cell and direction. Update does not move an Idle sheep until Run is
    /// called.
    /// </summary>
    public void Reset()
    {
        gameObject.SetActive(true);
        m_Animator.Play(m_AnimIdle);
        SetStatus(EStatus.Idle);
        m_PreviousCell = m_Cell = m_InitialCell;
        m_Direction = m_InitialDirection;
        SetPositionAndOrientation();
        transform.localScale = Vector3.one;
        m_CellMiddleReached = false;
        if (m_Shadow)
        {
            m_Shadow.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Starts the run clip for the current direction before switching to Running, so the animation
    /// matches the direction set by Init or Reset.
    /// </summary>
    public void Run()
    {
        SetAnim(EAnim.Run);
        SetStatus(EStatus.Running);
    }

    /// <summary>
    /// Plays the effect for each cause, hiding the sheep for hole and water deaths, then reports
    /// the death to the level.
    /// </summary>
    void OnDie(EDeath DeathCause)
    {
        // Avoid execution of OnDie() more than once
        if (m_Status == EStatus.Dead)
        {
            return;
        }
        m_Status = EStatus.Dead;
        Debug.Log("Poor sheep is dead!" + DeathCause);

        // Wall and out-of-world deaths keep the sheep visible, play the knock-out clip facing its
        // direction, and spawn an explosion on it.
        if (DeathCause == EDeath.OutOfWorld || DeathCause == EDeath.WallCollision)
        {
            CGlobalVar.m_AudioController.PlaySoundFX(CAudioController.ESound.SheepHole);

            switch (m_Direction)
            {
                case CGlobalVar.EDirection.Top:
                    m_Animator.Play(m_AnimKoUp);
                    break;
                case CGlobalVar.EDirection.Right:
                    m_Animator.Play(m_AnimKoRight);
                    break;
                case CGlobalVar.EDirection.Down:
                    m_Animator.Play(m_AnimKoDown);
                    break;
                case CGlobalVar.EDirection.Left:
                    m_Animator.Play(m_AnimKoLeft);
                    break;
            }

            m_Level.FxExplosion(gameObject);
        }
        else if (DeathCause == EDeath.DownInTheWater)
        {
            CGlobalVar.m_AudioController.PlaySoundFX(CAudioController.ESound.SheepWater);
            // Deactivating the sheep also hides its shadow, which copies the sheep's active state
            // in its own Update.
            gameObject.SetActive(false);
            m_Level.FxSplash(m_Level.m_LayerSheep, m_Level.m_UICanvasGrid.GetCellPosition(m_Cell), m_Level.m_UICanvasGrid.GetCellSize());
        }
        else if (DeathCause == EDeath.DownTheHole)
        {
            CGlobalVar.m_AudioController.PlaySoundFX(CAudioController.ESound.SheepHole);
            gameObject.SetActive(false);
        }
        else if (DeathCause == EDeath.ShotByBadguy)
        {
            CGlobalVar.m_AudioController.PlaySoundFX(CAudioController.ESound.SheepShoot);
            m_Animator.Play(m_AnimDeath);
        }
        else
        {
            m_Animator.Play(m_AnimDeath);
        }
        // The level is told last, after the effects for this death have started.
        m_Level.OnSheepDeath(this);
    }

    /// <summary>
    /// Setting Completed stops the cell checks in Update and starts the run-off timer; the level is
    /// notified right away, not when the run-off ends.
    /// </summary>
    void OnExitReached()
    {
        m_Status = EStatus.Completed;
        m_TimeAfterCompletion = 0f;
        m_Level.OnSheepReachedExit(this);
    }

    /// <summary>
    /// An Undef type means the order applies to any sheep; otherwise only a sheep of that type
    /// turns.
    /// </summary>
    void ExecuteOrderSetDirection(CCell Cell, COrder Order, EType SheepType)
    {
        if (SheepType != EType.Undef && SheepType != m_Type)
        {
            return;
        }

        // An order that matches the current direction is ignored, so the sheep is neither snapped
        // nor has its animation restarted.
        if (Order.m_Data.m_Direction == m_Direction)
        {
            return;
        }

        // Turning snaps the sheep's x and y onto the order's center, keeping z, so the new
        // straight run stays centered on the lane.
        m_Direction = Order.m_Data.m_Direction;
        SetAnim(EAnim.Run);
        Vector3 P = transform.position;
        P.x = Order.m_CenterPosition.x;
        P.y = Order.m_CenterPosition.y;
        transform.SetPositionAndRotation(P, Quaternion.AngleAxis(CGlobalVar.DirectionToAngle(m_Direction), Vector3.back));
    }

    void ExecuteOrderSetDirectionJump(CCell Cell, COrder Order)
    {
        // Only blue sheeps will execute these orders ...
        if (m_Type != EType.Blue)
        {
            return;
        }

        // Unlike the plain direction order this turns, snaps and jumps even when the direction is
        // unchanged.
        m_Direction = Order.m_Data.m_Direction;
        SetAnim(EAnim.Run);
        Vector3 P = transform.position;
        P.x = Order.m_CenterPosition.x;
        P.y = Order.m_CenterPosition.y;
        transform.SetPositionAndRotation(P, Quaternion.AngleAxis(CGlobalVar.DirectionToAngle(m_Direction), Vector3.back));

        // Init jump
        m_JumpTargetCell = m_Cell;
        // The target is two cells ahead, so the sheep clears the cell in between; any direction
        // other than the first three is treated as Left.
        switch (m_Direction)
        {
            case CGlobalVar.EDirection.Top:
                m_JumpTargetCell.y += 2;
                break;
            case CGlobalVar.EDirection.Right:
                m_JumpTargetCell.x += 2;
                break;
            case CGlobalVar.EDirection.Down:
                m_JumpTargetCell.y -= 2;
                break;
            default:
                m_JumpTargetCell.x -= 2;
                break;
        }
        m_JumpInitialTime = Time.time;
        m_JumpLastPosition = Vector2.zero;
        // Duration is two pitches at running speed, and vY = g·T/2 makes the height return to zero
        // at T; for example pitch 80, factor 1 and speed 200 give T = 0.8 s and vY = 428.
        float distance = (2 * (m_Grid.GetSpaceBetweenCells() + m_Grid.GetCellSize())) * CGlobalVar.m_CanvasScaleFactor;
        m_JumpDuration = distance / m_Velocity;
        m_JumpGravity = new Vector2(0f, m_JumpGravityConstant);
        m_JumpInitialVelocityY = (m_JumpDuration * m_JumpGravityConstant) / 2;
        m_JumpInstantVelocity = new Vector2(m_Velocity, m_JumpInitialVelocityY);

        CGlobalVar.m_AudioController.PlaySoundFX(CAudioController.ESound.SheepJump);
        SetStatus(EStatus.Jumping);
    }

    /// <summary>
    /// Only green sheep shoot; the level creates the bullet from this sheep.
    /// </summary>
    void ExecuteOrderShoot()
    {
        if (m_Type != EType.Green)
        {
            return;
        }
        m_Level.CreateBullet (this);
        CGlobalVar.m_AudioController.PlaySoundFX(CAudioController.ESound.SheepShoot);
    }

    /// <summary>
    /// Red sheep always get through: the wall object is marked Broken if one is found, and true is
    /// returned even when none is.
    /// </summary>
    bool BreakWall(Vector2Int Cell1, Vector2Int Cell2)
    {
        if (m_Type != EType.Red)
        {
            return false;
        }

        CAssetWall W = m_Level.GetWall(Cell1, Cell2, true);
        if (W)
        {
            W.SetStatus(CAssetWall.EStatus.Broken);
        }
        CGlobalVar.m_AudioController.PlaySoundFX(CAudioController.ESound.SheepBreakWood);
        return true;
    }

    /// <summary>
    /// Only a red sheep that did not come from the farmer's front side, judged by its previous
    /// cell, pushes the farmer; returns whether it did.
    /// </summary>
    bool KillBadGuyFromBehind(CAsset Asset)
    {
        if (m_Type != EType.Red)
        {
            return false;
        }

        if (Asset.IsInFront (m_PreviousCell))
        {
            return false;
        }


        Asset.OnKilled (CAsset.EBadguyDeath.Pushed);
        return true;
    }


}
