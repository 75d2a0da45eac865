/*
 * Runs one puzzle level in which sheep move over a grid and obey orders that the player places on
 * cells. AddOrder, AddAsset and AddWall first record plain data in fixed-size arrays, and AddSheep
 * instantiates sheep at once. On the first Update, InitFirstUpdate turns the recorded data into
 * scene objects and initialises the sheep. m_Status drives the flow: EditMode accepts input and
 * hints, OnButtonRun switches to Running, and sheep callbacks end a run either in OnGameWon or in
 * a delayed OnButtonStop. Tutorial replays the solved setup in a loop, and player input works
 * either by drag and drop or by selecting a bank and then clicking a cell.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Localization;

/// <summary>
/// Owns every order, asset, wall, bullet and sheep of the level, and is reachable through
/// CGlobalVar.m_Level once Awake has run.
/// </summary>
public class CLevel : MonoBehaviour
{
  /////////////
  // Editor constantes

  // Prefabs
  public GameObject m_PrefabSheepGreen;
  public GameObject m_PrefabSheepBlue;
  public GameObject m_PrefabSheepRed;
  public GameObject m_PrefabSheepShadow;
  public GameObject m_PrefabOrderArrowWhite;
  public GameObject m_PrefabOrderArrowGreen;
  public GameObject m_PrefabOrderArrowBlue;
  public GameObject m_PrefabOrderArrowRed;
  public GameObject m_PrefabOrderArrowBlueJump;
  public GameObject m_PrefabOrderArrowZebra;
  public GameObject m_PrefabOrderShoot;
  public GameObject m_PrefabHostage;
  public GameObject m_PrefabBadGuy;
  public GameObject m_PrefabHole;
  public GameObject m_PrefabWall;
  public GameObject m_PrefabBullet;
  public GameObject m_PrefabWater1;
  public GameObject m_PrefabWater2;
  public GameObject m_PrefabWater3;
  public GameObject m_PrefabWater4;
  public GameObject m_PrefabFxExplosion;
  public GameObject m_PrefabFxSplash;
  /// <summary>
  /// AddDecorations spawns index 0 forty times around the border and picks indices 1 to 4 at random
  /// in its first loop, so the array needs at least five entries.
  /// </summary>
  public GameObject[] m_PrefabDecorationItems;

  // UI
  public GameObject m_UICanvasMain;
  public CCanvasGrid m_UICanvasGrid;
  public GameObject m_LayerFloor;
  public GameObject m_LayerAssetsFloor;
  public GameObject m_LayerShadows;
  public GameObject m_LayerAssets;
  public GameObject m_LayerSheep;
  public GameObject m_LayerDecorations;
  /// <summary>
  /// An order belongs to a bank when COrder.IsInside reports the bank container's position inside
  /// it, so bank contents are found by position and not by parenting.
  /// </summary>
  public GameObject[] m_BankContainers;
  /// <summary>
  /// Highlight that SelectBank moves onto the selected bank in Selector input mode.
  /// </summary>
  public GameObject m_Selector;
  public CCanvasCongratulation m_CanvasCongratulation;
  public Button m_ButtonRun;
  public Button m_ButtonStop;
  public Button m_ButtonHint;
  public Button m_ButtonTutorialContinue;
  public Button m_ButtonTutorialBack;
  public Text m_TextDebugLevelName;
  public Text m_TextNbHostagesTotal;
  public Text m_TextNbHostagesFound;
  public CTutorialHand m_TutorialHand;
  /// <summary>
  /// Set only for the two first levels named in InitFirstUpdate; OnButtonRun and OnButtonStop hide
  /// and show the hand only when this is true.
  /// </summary>
  private bool m_TutorialHandNeeded = false;
  public Sprite m_SpriteButtonHint;
  public Sprite m_SpriteButtonHintGrayed;

  //
  ////////////

  private int m_NbOrdersMax = 40;
  private int m_NbAssetsMax = 60;
  private int m_NbWallsMax = 100;
  private int m_NbBulletsMax = 10;
  private int m_NbSheepMax = 6;

  /// <summary>
  /// Parallel arrays: m_OrdersData[i] is the recorded order and m_Orders[i] is the object that
  /// LoadOrder built from it, while m_NbOrdersInUse counts the filled data slots. Assets and walls
  /// below use the same layout.
  /// </summary>
  private COrderData[] m_OrdersData;
  private int m_NbOrdersInUse;
  private COrder[] m_Orders;

  private CAssetData[] m_AssetsData;
  private int m_NbAssetsInUse;
  private CAsset[] m_Assets;

  private CWallData[] m_WallsData;
  private int m_NbWallsInUse;
  private CAssetWall[] m_Walls;

  /// <summary>
  /// Pool of m_NbBulletsMax bullets created once by PreloadAllBullets; a bullet whose GameObject is
  /// inactive counts as free for CreateBullet.
  /// </summary>
  private CAssetBullet[] m_Bullets;

  /// <summary>
  /// m_Sheep and m_SheepShadows share indices, and AddSheep fills slot i of both together.
  /// </summary>
  public CSheep[] m_Sheep;
  public int m_NbSheepInUse;
  public CSheepShadow[] m_SheepShadows;

  /// <summary>
  /// EditMode accepts mouse input and hints, Running plays the sheep, SuccessDlg shows the win
  /// panel, and Tutorial loops the solution; MouseUpdate ignores the mouse in every state but
  /// EditMode.
  /// </summary>
  private enum EStatus
  {
    EditMode,
    Running,
    SuccessDlg,
    Tutorial
  }

  private EStatus m_Status;

  /// <summary>
  /// m_DraggedOrder is meaningful only while m_DragAndDropInProgress is true. The last two hint
  /// fields count runs and edit-mode seconds since the last hint, and either one passing its
  /// threshold makes a hint available.
  /// </summary>
  private bool m_DragAndDropInProgress;
  private COrder m_DraggedOrder;
  private bool m_FirstUpdate = true;
  private bool m_HintAvailable;
  private int m_NbRunsSinceLastHint;
  private float m_ElapsedTimeSinceLastHint;

  /// <summary>
  /// -1 means that no bank is selected; GetOrderFromBank returns null for it.
  /// </summary>
  private int m_SelectedBank = -1;
  private COrder m_SelectedOrder;

  /// <summary>
  /// Handle of the single pending restart coroutine. It is kept so the coroutine can be stopped
  /// before another one starts, or when the player stops the run.
  /// </summary>
  private IEnumerator iRestartLevelCoroutine;

  public int GetSelectedBank()
  {
    return m_SelectedBank;
  }
  /// <summary>
  /// Returns whatever order sits in the selected bank right now, looked up by position, rather than
  /// the m_SelectedOrder field.
  /// </summary>
  public COrder GetSelectedOrder()
  {
    return GetOrderFromBank(m_SelectedBank);
  }

  /// <summary>
  /// Allocates every array here, so AddSheep, AddOrder, AddAsset and AddWall work only after this
  /// Awake has run, and each array keeps its size for the whole level.
  /// </summary>
  void Awake()
  {
    CGlobalVar.m_Level = this;
    m_OrdersData = new COrderData[m_NbOrdersMax];
    m_AssetsData = new CAssetData[m_NbAssetsMax];
    m_WallsData = new CWallData[m_NbWallsMax];

    m_Orders = new COrder[m_NbOrdersMax];
    m_Assets = new CAsset[m_NbAssetsMax];
    m_Walls = new CAssetWall[m_NbWallsMax];
    m_Bullets = new CAssetBullet[m_NbBulletsMax];

    m_Sheep = new CSheep[m_NbSheepMax];
    m_SheepShadows = new CSheepShadow[m_NbSheepMax];
  }

  /// <summary>
  /// Tutorial status comes from the grid. The tutorial layout is set up here, while its orders are
  /// placed and its sheep started later, in InitTutorialMode during the first Update.
  /// </summary>
  void Start()
  {
    if (CGlobalVar.m_MusicController)
    {
      CGlobalVar.m_MusicController.PlayMusic(CMusicController.EMusic.EditMode, false);
    }

    if (m_UICanvasGrid.IsTutorial())
    {
      m_Status = EStatus.Tutorial;
    }

    if (m_Status == EStatus.Tutorial)
    {
      StartTutorialMode();
    }
    else
    {
      HideTutorial();
    }
  }

  /// <summary>
  /// Loads only the first m_NbOrdersInUse, m_NbAssetsInUse and m_NbWallsInUse data entries, so
  /// anything recorded after this call stays as data only. Sheep added earlier receive their Init
  /// here with the grid and its cell size.
  /// </summary>
  void InitFirstUpdate() // Init that must be done on the first update
  {
    // Sets each bank's counter image from the children it has before any order is loaded.
    for (int i = 0; i < m_BankContainers.Length; i++)
    {
      UpdateBankNumber(m_BankContainers[i]);
    }

    for (int i = 0; i < m_NbSheepInUse; i++)
    {
      if (null != m_Sheep[i])
      {
        m_Sheep[i].Init(m_UICanvasGrid, this, m_UICanvasGrid.m_CellSize);
      }
    }

    for (int i = 0; i < m_NbOrdersInUse; i++)
    {
      if (m_OrdersData[i] != null)
      {
        // The object index matches the data index, which later lookups by i rely on.
        m_Orders[i] = LoadOrder(m_OrdersData[i]);
      }
    }

    for (int i = 0; i < m_NbAssetsInUse; i++)
    {
      if (m_AssetsData[i] != null)
      {
        m_Assets[i] = LoadAsset(m_AssetsData[i]);
      }
    }

    for (int i = 0; i < m_NbWallsInUse; i++)
    {
      if (m_WallsData[i] != null)
      {
        m_Walls[i] = LoadWall(m_WallsData[i]);
      }
    }

    PreloadAllBullets();

    if (null != m_Selector)
    {
      m_Selector.SetActive(false);
    }

    // The selector is hidden first and then shown again on bank 0 in Selector mode, where
    // m_Selector must therefore be assigned.
    if (CGlobalVar.m_InputMode == CGlobalVar.EInputMode.Selector)
    {
      m_Selector.SetActive(true);
      SelectBank(0);
    }

    // Tutorial levels skip the decorations, hostage counters, tutorial hand and level number.
    if (m_Status == EStatus.Tutorial)
    {
      InitTutorialMode();
    }
    else
    {
      AddDecorations();

      // The total is counted from the recorded data rather than the loaded objects, so an asset
      // whose prefab failed to load still counts.
      int NbHostages = 0;
      for (int i = 0; i < m_NbAssetsInUse; i++)
      {
        if (m_AssetsData[i] != null)
        {
          if (m_AssetsData[i].m_Type == CAsset.EType.Hostage)
          {
            NbHostages++;
          }
        }
      }
      m_TextNbHostagesTotal.text = NbHostages.ToString();
      m_TextNbHostagesFound.text = "0";
      
      if(m_TutorialHand)
      {
        // The hand appears only on these two level names and only when a hand object is assigned.
        if("Level_01_01" == CGlobalVar.m_LevelToLoad || "Level_01_02" == CGlobalVar.m_LevelToLoad)
        {
          m_TutorialHandNeeded = true;
          m_TutorialHand.gameObject.SetActive(true);
          m_TutorialHand.Init(this);
        }
      }

      // Get the level number (for display)
      CSceneController sceneController = GameObject.Find("SceneController").GetComponent<CSceneController>();
      // The number displayed is whatever the scene controller maps the loaded level name to, not
      // the name itself.
      int LevelNum = sceneController.GetLevelNum(CGlobalVar.m_LevelToLoad, true);
      m_TextDebugLevelName.text = LevelNum.ToString();
    }
  }

  /// <summary>
  /// Recounts from scratch over all loaded hostage assets on every call, so it gives the right
  /// total whenever it is called after a rescue.
  /// </summary>
  public void UpdateRescuedHostagesCount()
  {
    int NbRescued = 0;
    for (int i = 0; i < m_NbAssetsInUse; i++)
    {
      if (null != m_Assets[i])
      {
        if(m_Assets[i].m_Data.m_Type == CAsset.EType.Hostage)
        {
          if(m_Assets[i].GetStatus()==CAsset.EStatus.Rescued)
          {
            NbRescued++;
          }
        }
      }
    }
    m_TextNbHostagesFound.text = NbRescued.ToString();
  }

  /// <summary>
  /// Instantiates the sheep and its shadow at once but leaves the sheep's Init to InitFirstUpdate.
  /// Types other than Blue and Red fall back to the green prefab. With six slots, the add is
  /// refused once five sheep are in use.
  /// </summary>
  public bool AddSheep(CSheep.EType Type, CGlobalVar.EDirection Direction, Vector2Int InitialCell)
  {
    if (m_NbSheepInUse >= m_NbSheepMax - 1)
    {
      // Avoid overflow
      return false;
    }

    GameObject newSheep = null;
    switch(Type)
    {
      case CSheep.EType.Blue:
        newSheep = Instantiate(m_PrefabSheepBlue, Vector3.zero, Quaternion.identity);
        break;
      case CSheep.EType.Red:
        newSheep = Instantiate(m_PrefabSheepRed, Vector3.zero, Quaternion.identity);
        break;
      default:
        newSheep = Instantiate(m_PrefabSheepGreen, Vector3.zero, Quaternion.identity);
        break;
    }

    if (!newSheep)
    {
      return false;
    }
    // The slot is written only after a successful instantiate, so a failure leaves m_NbSheepInUse
    // unchanged.
    m_Sheep[m_NbSheepInUse] = newSheep.GetComponent<CSheep>();
    m_Sheep[m_NbSheepInUse].PreInit(Type, Direction, InitialCell);

    newSheep = Instantiate(m_PrefabSheepShadow, Vector3.zero, Quaternion.identity);
    m_SheepShadows[m_NbSheepInUse] = newSheep.GetComponent<CSheepShadow>();
    // Sheep and shadow are linked both ways before the count advances.
    m_Sheep[m_NbSheepInUse].SetShadow(m_SheepShadows[m_NbSheepInUse]);
    m_SheepShadows[m_NbSheepInUse].SetSheep(m_Sheep[m_NbSheepInUse]);

    m_NbSheepInUse++;

    return true;
  }

  /// <summary>
  /// Scans banks in order and returns the first that either holds an order of the same type and
  /// direction, so identical orders stack, or holds nothing. Example: bank 0 holds a different
  /// order, bank 1 is empty and bank 2 holds a match, so it returns 1.
  /// </summary>
  public int GetAvailableBank(COrder.EType Type, CGlobalVar.EDirection Direction)
  {
    for (int i = 0; i < m_BankContainers.Length; i++)
    {
      Vector3 ContainerPos = m_BankContainers[i].transform.position;

      COrder OrderInBank = null;
      // Only the first order found inside the bank is compared; the loop stops as soon as one is
      // found.
      for (int j = 0; j < m_Orders.Length && null == OrderInBank; j++)
      {
        if (null != m_Orders[j])
        {
          if (m_Orders[j].IsInside(ContainerPos))
          {
            OrderInBank = m_Orders[j];
          }
        }
      }

      if (OrderInBank)
      {
        if (OrderInBank.m_Data.m_Type == Type &&
          OrderInBank.m_Data.m_Direction == Direction)
        {
          return i;
        }
      }
      if (null == OrderInBank)
      {
        return i;
      }
    }

    // When every bank holds a different order, the new order is stacked into bank 0.
    return 0;
  }

  /// <summary>
  /// Returns 0 for an unknown bank, which cannot be told apart from the first bank.
  /// </summary>
  public int GetBankNum(GameObject Bank)
  {
    for (int i=0; i< m_BankContainers.Length; i++)
    {
      if(Bank == m_BankContainers[i])
      {
        return i;
      }
    }
    return 0;
  }

  /// <summary>
  /// Does nothing outside Selector mode. BankNum is used as an index without a range check, so
  /// callers must pass a valid bank.
  /// </summary>
  public void SelectBank(int BankNum)
  {
    if(CGlobalVar.m_InputMode != CGlobalVar.EInputMode.Selector)
    {
      return;
    }

    m_Selector.SetActive(true);

    m_Selector.transform.SetPositionAndRotation(m_BankContainers[BankNum].transform.position, Quaternion.identity);
    m_Selector.transform.SetParent(m_BankContainers[BankNum].transform);
    // After SetParent the selector is the last child. Index childCount - 2 puts it just below the
    // previously last child, such as ImageNumber after UpdateBankNumber moved it there, so that
    // child still draws on top. Example: 3 children plus the selector gives index 2.
    int SiblingIndex = m_BankContainers[BankNum].transform.childCount - 2;
    if (SiblingIndex < 0)
    {
      SiblingIndex = 0;
    }
    m_Selector.transform.SetSiblingIndex(SiblingIndex);

    m_SelectedBank = BankNum;
  }

  /// <summary>
  /// Keeps the current selection if its bank still holds an order; otherwise it selects the first
  /// non-empty bank. If every bank is empty, the selection is left unchanged.
  /// </summary>
  void SelectFirstNonEmptyBank()
  {
    if(null != GetOrderFromBank(m_SelectedBank))
    {
      return;
    }

    for (int i = 0; i < m_BankContainers.Length; i++)
    {
      if (null != GetOrderFromBank(i))
      {
        SelectBank(i);
        return;
      }
    }
  }
  
  /// <summary>
  /// Out-of-range numbers, including -1, and missing containers give null. Otherwise it returns the
  /// first order whose IsInside covers the bank's position.
  /// </summary>
  public COrder GetOrderFromBank(int BankNum)
  {
    if(BankNum<0 || BankNum>=m_BankContainers.Length || null==m_BankContainers[BankNum])
    {
      return null;
    }

    Vector3 ContainerPos = m_BankContainers[BankNum].transform.position;

    for (int i = 0; i < m_Orders.Length && null == m_SelectedOrder; i++)
    {
      if (null != m_Orders[i])
      {
        if (m_Orders[i].IsInside(ContainerPos))
        {
          return m_Orders[i];
        }
      }
    }
    return null;
  }

  /// <summary>
  /// Only records data; LoadOrder builds the object later. SolutionCell is where hints, the
  /// tutorial and forced orders place the order.
  /// </summary>
  public bool AddOrder(COrder.EType Type, CGlobalVar.EDirection Orientation, Vector2Int SolutionCell)
  {
    if (m_NbOrdersInUse >= m_NbOrdersMax - 1)
    {
      // Avoid overflow
      Debug.Log("ERROR: TOO MANY ORDERS");
      return false;
    }

    COrderData newOrderData = new COrderData();
    newOrderData.m_Type = Type;
    newOrderData.m_Direction = Orientation;
    newOrderData.m_SolutionCell = SolutionCell;
    
    m_OrdersData[m_NbOrdersInUse] = newOrderData;
    m_NbOrdersInUse++;

    return true;
  }

  /// <summary>
  /// Counts every child except the selector and the number image as an arrow. Example: three
  /// stacked arrows load the sprite "Sprites/Text_X3"; a single arrow or more than nine hides the
  /// image.
  /// </summary>
  public void UpdateBankNumber(GameObject Bank)
  {
    if(null == Bank)
    {
      return;
    }

    // Count arrows in bank
    int NbArrows = 0;
    for(int i=0; i<Bank.transform.childCount; i++)
    {
      // Children are recognised by their GameObject names, so these two names must match the scene
      // objects.
      if (Bank.transform.GetChild(i).name != "Selector" && Bank.transform.GetChild(i).name != "ImageNumber")
      {
        NbArrows++;
      }
    }

    // Check ImageNumber
    Transform BankChildImageNumber = Bank.transform.Find("ImageNumber");
    if (NbArrows >= 2 && NbArrows <= 9)
    {
      BankChildImageNumber.gameObject.SetActive(true);
      Image BankChildImageNumberImage = BankChildImageNumber.GetComponent<Image>();
      if(BankChildImageNumberImage)
      {
        BankChildImageNumberImage.sprite = Resources.Load("Sprites/Text_X"+NbArrows, typeof(Sprite)) as Sprite;
      }

      // Moved to last sibling so the number draws above the stacked arrows, and so SelectBank's
      // sibling index places the selector under it.
      BankChildImageNumber.SetAsLastSibling();
    }
    else
    {
      BankChildImageNumber.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Rotates the prefab by the order's direction angle around Vector3.back and parents it into a
  /// bank chosen by GetAvailableBank. Returns null for types without a prefab, which leaves the
  /// m_Orders slot empty.
  /// </summary>
  private COrder LoadOrder(COrderData OrderData)
  {
    if (OrderData == null)
    {
      return null;
    }

    float Angle = CGlobalVar.DirectionToAngle(OrderData.m_Direction);
    GameObject newOrder = null;

    switch (OrderData.m_Type)
    {
      case COrder.EType.SetDirection:
        newOrder = Instantiate(m_PrefabOrderArrowWhite, Vector3.zero, Quaternion.AngleAxis(Angle, Vector3.back));
        break;
      case COrder.EType.SetDirectionGreen:
        newOrder = Instantiate(m_PrefabOrderArrowGreen, Vector3.zero, Quaternion.AngleAxis(Angle, Vector3.back));
        break;
      case COrder.EType.SetDirectionBlue:
        newOrder = Instantiate(m_PrefabOrderArrowBlue, Vector3.zero, Quaternion.AngleAxis(Angle, Vector3.back));
        break;
      case COrder.EType.SetDirectionRed:
        newOrder = Instantiate(m_PrefabOrderArrowRed, Vector3.zero, Quaternion.AngleAxis(Angle, Vector3.back));
        break;
      case COrder.EType.SetDirectionBlueJump:
        newOrder = Instantiate(m_PrefabOrderArrowBlueJump, Vector3.zero, Quaternion.AngleAxis(Angle, Vector3.back));
        break;
      case COrder.EType.SetDirectionForced:
        newOrder = Instantiate(m_PrefabOrderArrowZebra, Vector3.zero, Quaternion.AngleAxis(Angle, Vector3.back));
        break;
      case COrder.EType.Shoot:
        newOrder = Instantiate(m_PrefabOrderShoot, Vector3.zero, Quaternion.AngleAxis(Angle, Vector3.back));
        break;
      default:
        break;
    }

    if (null == newOrder)
    {
      return null;
    }

    // The bank is chosen before parenting, so the new order is not yet inside any bank;
    // UpdateBankNumber runs after SetParent so that the count includes it.
    int BankNum = GetAvailableBank(OrderData.m_Type, OrderData.m_Direction);
    RectTransform BankRT = m_BankContainers[BankNum].transform as RectTransform;
    Vector2 BankPos = m_BankContainers[BankNum].transform.position;
    newOrder.transform.SetParent(m_BankContainers[BankNum].transform);
    UpdateBankNumber(m_BankContainers[BankNum]);

    COrder newOrderCmp = newOrder.GetComponent<COrder>();
    // The 0.9 is because a little bit of the border is needed for the empty cell
    newOrderCmp.Init(OrderData, COrder.EStatus.Bank, BankPos, BankRT.rect.size * 0.9f, m_UICanvasMain, m_BankContainers[BankNum]);

    // Forced orders go straight onto their solution cell. The drag, selector, incorrect-order and
    // hint code all skip them, so they stay there.
    if(OrderData.m_Type == COrder.EType.SetDirectionForced)
    {
      CCell cell = m_UICanvasGrid.GetCell(OrderData.m_SolutionCell.x, OrderData.m_SolutionCell.y);
      newOrderCmp.PutOnCell(cell);
    }

    return newOrderCmp;
  }

  /// <summary>
  /// Only records data; LoadAsset builds the object on the first Update.
  /// </summary>
  public bool AddAsset(CAsset.EType Type, CGlobalVar.EDirection Orientation, Vector2Int Cell)
  {
    if (m_NbAssetsInUse >= m_NbAssetsMax - 1)
    {
      // Avoid overflow
      Debug.Log("ERROR: TOO MANY ASSETS");
      return false;
    }

    CAssetData NewAssetData = new CAssetData();
    NewAssetData.m_Type = Type;
    NewAssetData.m_Direction = Orientation;
    NewAssetData.m_Cell = Cell;

    m_AssetsData[m_NbAssetsInUse] = NewAssetData;
    m_NbAssetsInUse++;

    return true;
  }

  /// <summary>
  /// Picks the prefab by type and the parent layer by category. Types without a prefab return null,
  /// and the slot is then skipped by the null checks in every asset loop.
  /// </summary>
  private CAsset LoadAsset(CAssetData Data)
  {
    if (Data == null)
    {
      return null;
    }

    float Angle = CGlobalVar.DirectionToAngle(Data.m_Direction);
    GameObject newAsset = null;

    switch (Data.m_Type)
    {
      case CAsset.EType.Hostage:
        newAsset = Instantiate(m_PrefabHostage, Vector3.zero, Quaternion.AngleAxis(Angle, Vector3.back));
        break;
      case CAsset.EType.BadFarmer:
        newAsset = Instantiate(m_PrefabBadGuy, Vector3.zero, Quaternion.AngleAxis(Angle, Vector3.back));
        break;
      case CAsset.EType.Hole:
        newAsset = Instantiate(m_PrefabHole, Vector3.zero, Quaternion.AngleAxis(Angle, Vector3.back));
        break;
      case CAsset.EType.Water1:
        newAsset = Instantiate(m_PrefabWater1, Vector3.zero, Quaternion.AngleAxis(Angle, Vector3.back));
        break;
      case CAsset.EType.Water2:
        newAsset = Instantiate(m_PrefabWater2, Vector3.zero, Quaternion.AngleAxis(Angle, Vector3.back));
        break;
      case CAsset.EType.Water3:
        newAsset = Instantiate(m_PrefabWater3, Vector3.zero, Quaternion.AngleAxis(Angle, Vector3.back));
        break;
      case CAsset.EType.Water4:
        newAsset = Instantiate(m_PrefabWater4, Vector3.zero, Quaternion.AngleAxis(Angle, Vector3.back));
        break;
      default:
        break;
    }

    if (null == newAsset)
    {
      return null;
    }
    
    // Hostages and bad farmers go to the asset layer; holes, water and any other type go to the
    // floor asset layer.
    switch (Data.m_Type)
    {
      case CAsset.EType.Hostage:
      case CAsset.EType.BadFarmer:
        newAsset.transform.SetParent(m_LayerAssets.transform);
        break;
      case CAsset.EType.Hole:
      case CAsset.EType.Water1:
      case CAsset.EType.Water2:
      case CAsset.EType.Water3:
      case CAsset.EType.Water4:
      default:
        newAsset.transform.SetParent(m_LayerAssetsFloor.transform);
        break;
    }

    CAsset newAssetCmp = newAsset.GetComponent<CAsset>();
    // Position comes from the grid, and each asset starts in the Set status.
    Vector2 Pos = m_UICanvasGrid.GetCellPosition(Data.m_Cell);
    newAssetCmp.Init(Data.m_Type, Data.m_Direction, CAsset.EStatus.Set, Data.m_Cell, Pos, m_UICanvasGrid.m_CellSize);
    return newAssetCmp;
  }

  /// <summary>
  /// Only records the two cells the wall separates; LoadWall builds the object later.
  /// </summary>
  public bool AddWall(Vector2Int Cell1, Vector2Int Cell2)
  {
    if (m_NbWallsInUse >= m_NbWallsMax - 1)
    {
      // Avoid overflow
      Debug.Log("ERROR: TOO MANY WALLS");
      return false;
    }

    CWallData NewWallData = new CWallData();
    NewWallData.m_Cell1 = Cell1;
    NewWallData.m_Cell2 = Cell2;

    m_WallsData[m_NbWallsInUse] = NewWallData;
    m_NbWallsInUse++;

    return true;
  }

  /// <summary>
  /// Example: cells (2,3) and (2,4) share x, so the angle is 0, and the wall is placed halfway
  /// between the two cell centres.
  /// </summary>
  private CAssetWall LoadWall(CWallData WallData)
  {
    if (WallData == null)
    {
      return null;
    }

    float Angle = 0;
    if(WallData.m_Cell1.x== WallData.m_Cell2.x)
    {
      Angle = 0; // Same column so vertical wall
    }
    else
    {
      Angle = 90; // Same row so horizontal wall
    }

    // The wall object is always instantiated from the single wall prefab, whatever the
    // orientation; only the rotation differs.
    GameObject newWall = Instantiate(m_PrefabWall, Vector3.zero, Quaternion.AngleAxis(Angle, Vector3.back));
    if (null == newWall)
    {
      return null;
    }

    newWall.transform.SetParent(m_LayerAssets.transform, true);

    CAssetWall newWallCmp = newWall.GetComponent<CAssetWall>();
    Vector2 Pos = (m_UICanvasGrid.GetCellPosition(WallData.m_Cell1) + m_UICanvasGrid.GetCellPosition(WallData.m_Cell2)) * 0.5f;
    newWallCmp.Init(WallData.m_Cell1, WallData.m_Cell2, Pos, m_UICanvasGrid.m_CellSize);
    return newWallCmp;
  }

  /// <summary>
  /// Creates the full pool once, parented to the grid with world position kept; CreateBullet reuses
  /// these objects instead of instantiating new ones.
  /// </summary>
  private void PreloadAllBullets()
  {
    for (int i = 0; i < m_NbBulletsMax; i++)
    {
      GameObject bulletGO = Instantiate(m_PrefabBullet, Vector3.zero, Quaternion.identity);
      m_Bullets[i] = bulletGO.GetComponent<CAssetBullet>();
      bulletGO.transform.SetParent(m_UICanvasGrid.transform, true);
    }
  }

  /// <summary>
  /// Picks the highest-index inactive bullet, since the loop does not break, and returns null when
  /// all are in flight. The bullet starts at the shooter, is 0.15 cell wide and moves at 3.1 times
  /// the shooter's velocity.
  /// </summary>
  public CAssetBullet CreateBullet(CSheep Shooter)
  {
    CAssetBullet b = null;
    for(int i=0; i< m_NbBulletsMax; i++)
    {
      if(!m_Bullets[i].gameObject.activeSelf)
      {
        b = m_Bullets[i];
      }
    }

    if(null == b)
    {
      return null;
    }

    b.SetParams(Shooter.gameObject.transform.position, m_UICanvasGrid.m_CellSize * 0.15f, Shooter.GetDirection(), Shooter.GetVelocity() * 3.1f);
    b.gameObject.SetActive(true);
    return b;
  }

  /// <summary>
  /// Inactive bullets never collide. At most one asset is hit per call: the first active, shootable
  /// asset the bullet overlaps.
  /// </summary>
  public bool CheckBulletCollision(CAssetBullet Bullet)
  {
    if(!Bullet.gameObject.activeSelf)
    {
      return false;
    }

    for (int i = 0; i < m_NbAssetsInUse; i++)
    {
      if (null != m_Assets[i] && m_Assets[i].IsActive() && m_Assets[i].CanBeShotByBullet() && Bullet.CheckCollision(m_Assets[i]))
      {
        m_Assets[i].OnHitByBullet();
        return true;
      }
    }
    return false;
  }

  // Update is called once per frame
  void Update()
  {
    // InitFirstUpdate reads the Add data and the grid, and runs exactly once, before the first
    // mouse handling.
    if (m_FirstUpdate)
    {
      InitFirstUpdate();
      m_FirstUpdate = false;
    }

    MouseUpdate();

    // Hint available check
    if (m_Status == EStatus.EditMode)
    {
      // Increment time since last hint
      m_ElapsedTimeSinceLastHint += Time.deltaTime;
      // Example: after 120 seconds spent in EditMode since the last hint, the hint becomes
      // available; time spent running does not count.
      if(m_ElapsedTimeSinceLastHint>120f)
      {
        if(false == m_HintAvailable)
        {
          HintSetAvailability(true);
        }
      }
    }

    // Back to menu
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      // Escape returns to the help menu from a tutorial opened in Help play mode, and to the level
      // menu otherwise.
      CSceneController sceneController = GameObject.Find("SceneController").GetComponent<CSceneController>();
      if (sceneController)
      {
        if(m_Status == EStatus.Tutorial && CGlobalVar.m_PlayMode == CGlobalVar.EPlayMode.Help)
        {
          // go back to help select
          sceneController.LoadMenuHelp();
        }
        else
        {
          // Go back to level select
          sceneController.LoadScene("Menu_Levels");
        }
      }
    }
  }

  /// <summary>
  /// Press starts a drag, hold moves the dragged order, and release drops it on the cell under the
  /// mouse, which may be null.
  /// </summary>
  private void MouseUpdateModeDragNDrop()
  {
    if (Input.GetMouseButtonDown(0))
    {
      m_DraggedOrder = null;
      m_DragAndDropInProgress = false;

      // Find what is under the mouse
      for (int i = 0; i < m_Orders.Length; i++)
      {
        if (null != m_Orders[i])
        {
          // Forced orders are never picked. If no hit order's DragStart returns true, the last
          // order hit stays as m_DraggedOrder with the drag flagged as in progress.
          if (m_Orders[i].IsInside(Input.mousePosition) && m_Orders[i].m_Data.m_Type != COrder.EType.SetDirectionForced)
          {
            m_DragAndDropInProgress = true;
            m_DraggedOrder = m_Orders[i];
            if (m_DraggedOrder.DragStart(Input.mousePosition))
            {
              break;
            }
          }
        }
      }
    }
    else if (Input.GetMouseButton(0))
    {
      if (null != m_DraggedOrder && m_DragAndDropInProgress)
      {
        m_DraggedOrder.DragUpdate(Input.mousePosition);
      }
    }
    else
    {
      if (null != m_DraggedOrder && m_DragAndDropInProgress)
      {
        // GetCell may return null off the grid, and DragStop receives it as is.
        CCell cell = m_UICanvasGrid.GetCell(Input.mousePosition);
        m_DraggedOrder.DragStop(cell);
        m_DraggedOrder = null;
        m_DragAndDropInProgress = false;
      }
    }
  }

  /// <summary>
  /// One click is tested against the banks first and then against the grid; only a press is
  /// handled, not holding or releasing.
  /// </summary>
  private void MouseUpdateModeSelector()
  {
    if (Input.GetMouseButtonDown(0))
    {
      // Find what is under the mouse: Click on bank
      int HitBank = -1;
      for (int i = 0; i < m_BankContainers.Length && HitBank < 0; i++)
      {
        // A bank is hit only when it still holds an order, so clicks on empty banks are ignored.
        if (Helpers.IsPointInsideObject(m_BankContainers[i], Input.mousePosition) && (null != GetOrderFromBank(i)))
        {
          HitBank = i;
        }
      }
      if (HitBank >= 0)
      {
        CGlobalVar.m_AudioController.PlaySoundFX(CAudioController.ESound.OrderSelect);
        SelectBank(HitBank);
      }

      // Find what is under the mouse: Click on cell
      CCell cell = m_UICanvasGrid.GetCell(Input.mousePosition);
      if(cell != null)
      {
        // Check if another Order is on the cell
        COrder OrderOnCell = GetOrderPutOnCell(new Vector2Int(cell.m_i, cell.m_j));
        // Clicking a cell that holds a movable order sends that order back to its bank and selects
        // that bank, instead of placing the selected order.
        if(OrderOnCell && OrderOnCell.m_Data.m_Type != COrder.EType.SetDirectionForced)
        {
          // Get back in the bank
          OrderOnCell.SendBackToBank();
          UpdateBankNumber(OrderOnCell.GetBank());

          SelectBank(GetBankNum(OrderOnCell.GetBank()));
        }
        else
        {
          COrder SelectedOrder = GetOrderFromBank(m_SelectedBank);
          // Placing needs an order in the selected bank and a cell that accepts orders; afterwards
          // the selection moves on if that bank became empty.
          if (SelectedOrder && cell.CanReceiveOrder())
          {
            SelectedOrder.PutOnCell(cell);

            if (m_SelectedBank >= 0 && m_SelectedBank < m_BankContainers.Length)
            {
              UpdateBankNumber(m_BankContainers[m_SelectedBank]);
            }

            CGlobalVar.m_AudioController.PlaySoundFX(CAudioController.ESound.OrderPut);

            SelectFirstNonEmptyBank();
          }
        }
      }
    }
  }

  /// <summary>
  /// Only EditMode processes the mouse, so running, the win dialog and tutorials ignore clicks.
  /// </summary>
  private void MouseUpdate()
  {
    if (m_Status != EStatus.EditMode)
    {
      return;
    }

    if (CGlobalVar.m_InputMode == CGlobalVar.EInputMode.DragNDrop)
    {
      MouseUpdateModeDragNDrop();
    }
    else
    {
      MouseUpdateModeSelector();
    }
  }

  /// <summary>
  /// Forced orders are included, and the first order on the cell wins.
  /// </summary>
  public COrder GetOrderPutOnCell(Vector2Int cell)
  {
    for (int i = 0; i < m_NbOrdersInUse; i++)
    {
      if(null != m_Orders[i])
      {
        if(m_Orders[i].IsOnCell(cell))
        {
          return m_Orders[i];
        }
      }
    }
    return null;
  }

  /// <summary>
  /// Unlike orders, only active assets are reported.
  /// </summary>
  public CAsset GetAssetPutOnCell(Vector2Int cell)
  {
    for (int i = 0; i < m_NbAssetsInUse; i++)
    {
      if (null != m_Assets[i])
      {
        if (m_Assets[i].IsActive() && m_Assets[i].IsOnCell(cell))
        {
          return m_Assets[i];
        }
      }
    }
    return null;
  }
  
  /// <summary>
  /// Besides answering, this makes the first active bad farmer whose visible zone contains the cell
  /// fire a bullet, so at most one farmer fires per call.
  /// </summary>
  public bool BadguyCanShootHere(Vector2Int Cell)
  {
    for (int i = 0; i < m_NbAssetsInUse; i++)
    {
      if (null != m_Assets[i])
      {
        if (m_Assets[i].m_Data.m_Type == CAsset.EType.BadFarmer)
        {
          if (m_Assets[i].IsActive() && m_Assets[i].IsInVisibleZone(Cell))
          {
            m_Assets[i].FireABullet();
            return true;
          }
        }
      }
    }
    return false;
  }

  /// <summary>
  /// The cell pair matches in either order. When NonBrokenOnly is false, broken walls are returned
  /// too.
  /// </summary>
  public CAssetWall GetWall(Vector2Int Cell1, Vector2Int Cell2, bool NonBrokenOnly)
  {
    for (int i = 0; i < m_NbWallsInUse; i++)
    {
      if(null != m_Walls[i])
      {
        if ((m_Walls[i].m_Data.m_Cell1 == Cell1 && m_Walls[i].m_Data.m_Cell2 == Cell2) ||
            (m_Walls[i].m_Data.m_Cell1 == Cell2 && m_Walls[i].m_Data.m_Cell2 == Cell1))
        {
          if (false == m_Walls[i].IsBroken() || false == NonBrokenOnly)
          {
            return m_Walls[i];
          }
        }
      }
    }
    return null;
  }

  public bool IsWallBetween(Vector2Int Cell1, Vector2Int Cell2, bool NonBrokenOnly)
  {
    CAssetWall CurrWall = GetWall(Cell1, Cell2, NonBrokenOnly);
    if(CurrWall)
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Ignored unless in EditMode. A drag still in progress is ended with a null cell before the
  /// sheep start.
  /// </summary>
  public void OnButtonRun()
  {
    if (m_Status != EStatus.EditMode)
    {
      return;
    }

    if (null != m_DraggedOrder && m_DragAndDropInProgress)
    {
      m_DraggedOrder.DragStop(null);
      m_DraggedOrder = null;
      m_DragAndDropInProgress = false;
    }

    if (CGlobalVar.m_MusicController)
    {
      CGlobalVar.m_MusicController.PlayMusic(CMusicController.EMusic.RunMode, true);
    }

    m_ButtonRun.gameObject.SetActive(false);
    m_ButtonStop.gameObject.SetActive(true);
    
    if(m_TutorialHand && m_TutorialHandNeeded)
    {
      m_TutorialHand.gameObject.SetActive(false);
    }

    for (int i = 0; i < m_NbSheepInUse; i++)
    {
      if (null != m_Sheep[i])
      {
        m_Sheep[i].Run();
      }
    }

    // Feeds the run-based hint rule checked in OnButtonStop.
    m_NbRunsSinceLastHint++;

    m_Status = EStatus.Running;
  }

  /// <summary>
  /// A pending restart is cancelled before the status check, so the cancel also happens when the
  /// stop itself is ignored.
  /// </summary>
  public void OnButtonStop()
  {
    if (null != iRestartLevelCoroutine)
    {
      StopCoroutine(iRestartLevelCoroutine);
    }

    // Stops only a running level or a tutorial; from EditMode or SuccessDlg nothing is reset.
    if (m_Status != EStatus.Running && m_Status != EStatus.Tutorial)
    {
      return;
    }

    if (CGlobalVar.m_MusicController)
    {
      CGlobalVar.m_MusicController.PlayMusic(CMusicController.EMusic.EditMode, false);
    }

    // Resets sheep, assets, walls and every pooled bullet to their state before the run.
    for (int i = 0; i < m_NbSheepInUse; i++)
    {
      if (null != m_Sheep[i])
      {
        m_Sheep[i].Reset();
      }
    }

    for (int i = 0; i < m_NbAssetsInUse; i++)
    {
      if (null != m_Assets[i])
      {
        m_Assets[i].Reset();
      }
    }

    for (int i = 0; i < m_NbWallsInUse; i++)
    {
      if (null != m_Walls[i])
      {
        m_Walls[i].Reset();
      }
    }

    for (int i = 0; i < m_NbBulletsMax; i++)
    {
      m_Bullets[i].Reset();
    }

    m_ButtonStop.gameObject.SetActive(false);
    m_ButtonRun.gameObject.SetActive(true);
    // A tutorial stays in Tutorial so its loop continues; only a normal level returns to EditMode.
    if(m_Status != EStatus.Tutorial)
    {
      m_Status = EStatus.EditMode;
    }

    if(m_TutorialHand && m_TutorialHandNeeded)
    {
      m_TutorialHand.gameObject.SetActive(true);
      m_TutorialHand.Reinit();
    }
    m_TextNbHostagesFound.text = "0";

    // Example: after three runs without a hint, the third stop sees a count of 3, which is above
    // 2, so it clears the counter and enables the hint.
    if(m_NbRunsSinceLastHint>2)
    {
      m_NbRunsSinceLastHint = 0;
      HintSetAvailability(true);
    }
  }

  /// <summary>
  /// Forces Running first so that OnButtonStop's status check passes when leaving the SuccessDlg
  /// state.
  /// </summary>
  public void OnButtonRetryDEBUG()
  {
    m_CanvasCongratulation.gameObject.SetActive(false);
    m_Status = EStatus.Running;
    OnButtonStop();
  }

  /// <summary>
  /// True when every existing sheep is Dead or Completed, and also when there are no sheep at all.
  /// </summary>
  private bool IsGameEnded()
  {
    for (int i = 0; i < m_NbSheepInUse; i++)
    {
      if (null != m_Sheep[i])
      {
        if (m_Sheep[i].GetStatus() != CSheep.EStatus.Dead &&
            m_Sheep[i].GetStatus() != CSheep.EStatus.Completed)
        {
          return false;
        }
      }
    }
    return true;
  }

  /// <summary>
  /// Every existing sheep must be Completed and every loaded hostage Rescued; a single dead sheep
  /// or unrescued hostage means the run is lost.
  /// </summary>
  private bool IsGameWon()
  {
    bool AllSheepCompleted = true;
    for (int i = 0; i < m_NbSheepInUse; i++)
    {
      if (null != m_Sheep[i] && m_Sheep[i].GetStatus() != CSheep.EStatus.Completed)
      {
        AllSheepCompleted = false;
      }
    }
    if (!AllSheepCompleted)
    {
      return false;
    }

    for (int i = 0; i < m_NbAssetsInUse; i++)
    {
      if (null != m_Assets[i])
      {
        if (m_Assets[i].m_Data.m_Type == CAsset.EType.Hostage)
        {
          if (m_Assets[i].GetStatus() != CAsset.EStatus.Rescued)
          {
            return false;
          }
        }
      }
    }

    return true;
  }
  
  /// <summary>
  /// Leaves the failed run visible for three seconds before resetting it to EditMode.
  /// </summary>
  IEnumerator RestartLevelCoroutine()
  {
    // Wait a bit then call OnButtonStop
    yield return new WaitForSeconds(3f);

    OnButtonStop();
    yield return 0;
  }
  
  /// <summary>
  /// The tutorial restarts after two seconds through TutorialModeRepeat, which also sets the sheep
  /// running again.
  /// </summary>
  IEnumerator RestartTutorialCoroutine()
  {
    // Wait a bit then call OnButtonStop
    yield return new WaitForSeconds(2f);

    TutorialModeRepeat();
    yield return 0;
  }

  /// <summary>
  /// Any restart already pending is stopped first, so only one restart coroutine is ever queued.
  /// </summary>
  public void OnGameOver()
  {
    if (m_Status == EStatus.Tutorial)
    {
      // Restart the tutorial
      if (null != iRestartLevelCoroutine)
      {
        StopCoroutine(iRestartLevelCoroutine);
      }
      iRestartLevelCoroutine = RestartTutorialCoroutine();
      StartCoroutine(iRestartLevelCoroutine);
    }
    else
    {
      // Reset the level
      if (null != iRestartLevelCoroutine)
      {
        StopCoroutine(iRestartLevelCoroutine);
      }
      iRestartLevelCoroutine = RestartLevelCoroutine();
      StartCoroutine(iRestartLevelCoroutine);
    }
  }

  /// <summary>
  /// A tutorial just loops again. Otherwise the level is marked solved, the next one is unlocked,
  /// and the status changes to SuccessDlg, which blocks input, runs and hints.
  /// </summary>
  public void OnGameWon()
  {
    if (m_Status == EStatus.Tutorial)
    {
      // Repeat the tutorial
      TutorialModeRepeat();
      return;
    }

    if (CGlobalVar.m_MusicController)
    {
      CGlobalVar.m_MusicController.PlayMusic(CMusicController.EMusic.EditMode, true);
    }

    // > Need to unlock the next level
    CSceneController sceneController = GameObject.Find("SceneController").GetComponent<CSceneController>();
    if (sceneController)
    {
      sceneController.TickCurrentLevelAsSolved();
      sceneController.UnlockNextLevel();
    }

    m_CanvasCongratulation.gameObject.SetActive(true);
    m_CanvasCongratulation.Show();
    m_Status = EStatus.SuccessDlg;
  }

  /// <summary>
  /// A death ends the run only once no sheep is still moving; the game is then lost, because
  /// IsGameWon is not checked here.
  /// </summary>
  public void OnSheepDeath(CSheep Sheep)
  {
    // Check if end of game reached
    if (IsGameEnded())
    {
      OnGameOver();
    }
  }

  /// <summary>
  /// Outside tutorials, the success sound plays for every sheep that exits, even when the run is
  /// not over yet.
  /// </summary>
  public void OnSheepReachedExit(CSheep Sheep = null)
  {
    // Note: the "tutorial end" is actually a SheepExit! -->> OnGameWon is called via this function

    if (m_Status != EStatus.Tutorial)
    {
      CGlobalVar.m_AudioController.PlaySoundFX(CAudioController.ESound.LevelSuccess);
    }

    // Check if end of game reached
    if (IsGameEnded())
    {
      // Player won?
      if (IsGameWon())
      {
        OnGameWon();
      }
      else
      {
        OnGameOver();
      }
    }
  }

  /// <summary>
  /// Toggles the global input mode and drops any dragged or selected order. The debug label shows
  /// the mode a further click would switch to.
  /// </summary>
  public void OnChangeInputMode()
  {
    GameObject ButtonDebug = GameObject.Find("ButtonDebugInputMode");
    Text ButtonDebugText = null;
    if (ButtonDebug)
    {
      ButtonDebugText = ButtonDebug.GetComponentInChildren<Text>();
    }

    m_DraggedOrder = m_SelectedOrder = null;

    if (CGlobalVar.m_InputMode == CGlobalVar.EInputMode.DragNDrop)
    {
      CGlobalVar.m_InputMode = CGlobalVar.EInputMode.Selector;

      m_Selector.SetActive(true);
      SelectBank(0);

      if (ButtonDebugText)
      {
        ButtonDebugText.text = "Debug: Change Input mode to Drag&Drop";
      }
    }
    else
    {
      CGlobalVar.m_InputMode = CGlobalVar.EInputMode.DragNDrop;

      m_Selector.SetActive(false);

      if (ButtonDebugText)
      {
        ButtonDebugText.text = "Debug: Change Input mode to Click to Select";
      }
    }
  }

  /// <summary>
  /// The tutorial background must exist and be active here, otherwise Find returns null.
  /// </summary>
  private void HideTutorial()
  {
    GameObject TutorialGO = GameObject.Find("ImageTutorialBkgnd");
    TutorialGO.SetActive(false);
  }

  /// <summary>
  /// Hides the right panel and grid highlight, moves the grid onto the tutorial placeholder, and
  /// shows the localised text for the grid's tutorial string.
  /// </summary>
  private void StartTutorialMode()
  {
    if (m_Status != EStatus.Tutorial)
    {
      return;
    }

    // Hide so .. gui elements
    GameObject RightPanelGO = GameObject.Find("CanvasRightSide");
    if(RightPanelGO)
    {
      RightPanelGO.SetActive(false);
    }

    GameObject HighlightGridGO = GameObject.Find("ImageBehindGrid");
    if(HighlightGridGO)
    {
      HighlightGridGO.SetActive(false);
    }

    GameObject TutorialBkgnd = GameObject.Find("ImageTutorialBkgnd");
    if(TutorialBkgnd)
    {
      TutorialBkgnd.SetActive(true);
    }

    Helpers.CopyPositionAndSize(GameObject.Find("CanvasTutorialGridPosition"), m_UICanvasGrid.gameObject);

    GameObject TutorialTextGO = GameObject.Find("TutorialText");
    Text TutorialText = null;
    if(TutorialTextGO)
    {
      TutorialText = TutorialTextGO.GetComponent<Text>();
    }
    if(TutorialText)
    {
      TutorialText.text = CStringManager.Instance.GetText(m_UICanvasGrid.GetTutorialString());
    }
  }

  /// <summary>
  /// Hides the hint button, and hides Continue in Help play mode or Back otherwise. It then puts
  /// every order on its solution cell and starts the loop.
  /// </summary>
  private void InitTutorialMode()
  {
    if (m_Status != EStatus.Tutorial)
    {
      return;
    }

    m_ButtonHint.gameObject.SetActive(false);

    if(CGlobalVar.m_PlayMode == CGlobalVar.EPlayMode.Help)
    {
      m_ButtonTutorialContinue.gameObject.SetActive(false);
    }
    else
    {
      m_ButtonTutorialBack.gameObject.SetActive(false);
    }

    // The orders are at solution position
    for (int i = 0; i < m_NbOrdersInUse; i++)
    {
      if (null != m_Orders[i])
      {
        CCell cell = m_UICanvasGrid.GetCell(m_Orders[i].m_Data.m_SolutionCell.x, m_Orders[i].m_Data.m_SolutionCell.y);
        if (cell != null)
        {
          m_Orders[i].PutOnCell(cell);
        }
      }
    }

    // Start the "animation loop"
    OnButtonStop();
    // The OnButtonStop call above resets everything while the status stays Tutorial, so the sheep
    // then run the solution that is already placed.
    for (int i = 0; i < m_NbSheepInUse; i++)
    {
      if (null != m_Sheep[i])
      {
        m_Sheep[i].Run();
      }
    }
  }

  /// <summary>
  /// Same reset-then-run sequence as the end of InitTutorialMode; OnGameWon and the tutorial
  /// restart coroutine use it to loop.
  /// </summary>
  private void TutorialModeRepeat()
  {
    OnButtonStop();
    for (int i = 0; i < m_NbSheepInUse; i++)
    {
      if (null != m_Sheep[i])
      {
        m_Sheep[i].Run();
      }
    }
  }

  /// <summary>
  /// Spawns one prefab at a random point between the edge of the decoration layer and the grid edge
  /// on one side, with a random size between ScaleMin and ScaleMax cells and a random rotation.
  /// Side 0 is left, 1 right, 2 top, and any other value bottom.
  /// </summary>
  private void SpawnDecorationOnTheBorder(GameObject DecoParent, RectTransform DecoParentRT, GameObject DecoPrefab, int Side, float ScaleMin, float ScaleMax)
  {
    // Borders
    Vector3[] Corners = new Vector3[4];
    DecoParentRT.GetWorldCorners(Corners);
    // Half the width and height of the decoration layer in world units; it is added to the layer
    // position to get the borders.
    Vector2 HalfSize = (Corners[2] - Corners[0]) * 0.5f;

    // Instantiate the Prefab
    GameObject Deco = Instantiate(DecoPrefab, Vector3.zero, Quaternion.identity);
    Deco.transform.SetParent(DecoParent.transform);

    // Size
    float Scale = Random.Range(m_UICanvasGrid.m_CellSize * ScaleMin, m_UICanvasGrid.m_CellSize * ScaleMax);

    // Position on the border
    Vector2 Pos = Vector3.zero;
    // Example for the left side: x lies between the layer's left edge and m_CellsXMin, and y
    // anywhere along the layer's height.
    if(0==Side)
    {
      // left
      Pos.x = Random.Range(-HalfSize.x+DecoParent.transform.position.x, m_UICanvasGrid.m_CellsXMin);
      Pos.y = Random.Range(-HalfSize.y, HalfSize.y) + DecoParent.transform.position.y;
      // If half the decoration would reach past the grid edge, it is pushed half its size outward;
      // the other sides apply the same rule.
      if(Pos.x + (Scale/2) > m_UICanvasGrid.m_CellsXMin)
      {
        Pos.x -= (Scale / 2);
      }
    }
    else if(1==Side)
    {
      // right
      Pos.x = Random.Range(m_UICanvasGrid.m_CellsXMax, DecoParent.transform.position.x + HalfSize.x);
      Pos.y = Random.Range(-HalfSize.y, HalfSize.y) + DecoParent.transform.position.y;
      if (Pos.x - (Scale / 2) < m_UICanvasGrid.m_CellsXMax)
      {
        Pos.x += (Scale / 2);
      }
    }
    else if(2==Side)
    {
      // top
      Pos.x = Random.Range(-HalfSize.x, HalfSize.x) + DecoParent.transform.position.x;
      Pos.y = Random.Range(m_UICanvasGrid.m_CellsYMax, DecoParent.transform.position.y + HalfSize.y);
      if (Pos.y - (Scale / 2) < m_UICanvasGrid.m_CellsYMax)
      {
        Pos.y += (Scale / 2);
      }
    }
    else
    {
      // bottom
      Pos.x = Random.Range(-HalfSize.x, HalfSize.x) + DecoParent.transform.position.x;
      Pos.y = Random.Range(-HalfSize.y+DecoParent.transform.position.y, m_UICanvasGrid.m_CellsYMin);
      if (Pos.y + (Scale / 2) > m_UICanvasGrid.m_CellsYMin)
      {
        Pos.y -= (Scale / 2);
      }
    }

    // Rotation
    Quaternion Rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0f,360f), Vector3.forward);

    // Apply transforms...
    Deco.transform.SetPositionAndRotation(Pos, Rotation);
    RectTransform DecoRT = Deco.GetComponent<RectTransform>();
    // The size is applied through sizeDelta on the RectTransform, not through the transform scale.
    DecoRT.sizeDelta = new Vector2(Scale, Scale);
  }

  /// <summary>
  /// Spawns 5 to 11 random items from indices 1 to 4 on random sides, then forty of item 0 spread
  /// evenly around the four sides.
  /// </summary>
  private void AddDecorations()
  {
    RectTransform DecoParentRT = m_LayerDecorations.GetComponent<RectTransform>();
    int NbDecorations;

    // Grass
    NbDecorations = Random.Range(5, 12);
    for (int i = 0; i < NbDecorations; i++)
    {
      int SizeId = Random.Range(1, 5); // (skip 0==grass)
      int SideId = Random.Range(0, 4);
      SpawnDecorationOnTheBorder(m_LayerDecorations, DecoParentRT, m_PrefabDecorationItems[SizeId], SideId, 0.3f, 0.6f);
    }

    // Flower
    NbDecorations = 40;
    for (int i = 0; i < NbDecorations; i++)
    {
      // NbDecorations/4 is 10, so i/10 gives side 0 for i = 0 to 9, side 1 for 10 to 19, and so
      // on, which places ten items on each side.
      SpawnDecorationOnTheBorder(m_LayerDecorations, DecoParentRT, m_PrefabDecorationItems[0], i/(NbDecorations/4), 0.5f, 2.5f);
    }
  }

  /// <summary>
  /// The effect is a child of FxParent and is destroyed after the length of the Animator's current
  /// state on layer 0.
  /// </summary>
  public void FxExplosion(GameObject FxParent)
  {
    if(null==FxParent)
    {
      return;
    }

    GameObject Fx = Instantiate(m_PrefabFxExplosion, FxParent.transform, false);
    Animator FxAnimator = Fx.GetComponent<Animator>();
    Destroy(Fx, FxAnimator.GetCurrentAnimatorStateInfo(0).length);
  }

  public void FxSplash(GameObject FxParent, Vector2 Position, float Size)
  {
    if (null == FxParent)
    {
      return;
    }
    GameObject Fx = Instantiate(m_PrefabFxSplash, Vector3.zero, Quaternion.identity);
    RectTransform FxRt = Fx.transform as RectTransform;
    // The splash is sized in canvas units from Size, scaled by the canvas factor and 1.3, then
    // moved to the sheep layer keeping its world position.
    FxRt.sizeDelta = new Vector2(Size,Size) * CGlobalVar.m_CanvasScaleFactor * 1.3f;
    FxRt.position = Position;
    Fx.transform.SetParent(m_LayerSheep.transform);
    Animator FxAnimator = Fx.GetComponent<Animator>();
    Destroy(Fx, FxAnimator.GetCurrentAnimatorStateInfo(0).length);
  }

  /// <summary>
  /// Returns the first placed, non-forced order that is not on its own solution cell, unless an
  /// interchangeable order belongs there. Example: identical arrows A (solution (1,1)) and B
  /// (solution (2,2)); A lying on (2,2) is skipped because B's solution is that cell.
  /// </summary>
  public COrder GetFirstIncorrectOrder()
  {
    // Check each order that is in a cell but not at the right place
    for (int i = 0; i < m_NbOrdersInUse; i++)
    {
      // Must be SetDirection*xx*
      if(m_Orders[i].m_Data.m_Type == COrder.EType.SetDirectionForced)
      {
        continue;
      }
      // Must have the right status to count
      if(m_Orders[i].GetStatus() != COrder.EStatus.Set)
      {
        continue;
      }
      // Must not be at the correct position
      if(m_Orders[i].m_Data.m_SolutionCell == m_Orders[i].GetCurrentCell())
      {
        continue;
      }
      // Check if there is an identical order at the position of the current order
      bool Skip = false;
      // Any other non-forced order with the same type and direction whose solution is this order's
      // current cell makes the placement acceptable.
      for (int j=0; j< m_NbOrdersInUse; j++)
      {
        if(m_Orders[j].m_Data.m_Type == COrder.EType.SetDirectionForced) // Can't skip a set forced
        {
          continue;
        }

        if((i != j) && (m_Orders[j].m_Data.m_Type == m_Orders[i].m_Data.m_Type) && (m_Orders[j].m_Data.m_Direction == m_Orders[i].m_Data.m_Direction) && (m_Orders[j].m_Data.m_SolutionCell == m_Orders[i].GetCurrentCell()))
        {
          Skip = true;
        }
      }
      if(Skip)
      {
        continue;
      }
      // No other order or solution at the order position: too much complicated for the player
      return m_Orders[i];
    }

    return null;
  }

  /// <summary>
  /// Swaps the hint button sprite between its normal and greyed versions, and does nothing when the
  /// availability is unchanged.
  /// </summary>
  private void HintSetAvailability(bool Available)
  {
    if (m_HintAvailable == Available)
    {
      return;
    }
    m_HintAvailable = Available;

    Image ButtonHintImage = m_ButtonHint.gameObject.GetComponent<Image>();
    if(ButtonHintImage)
    {
      if(m_HintAvailable)
      {
        ButtonHintImage.sprite = m_SpriteButtonHint;
      }
      else
      {
        ButtonHintImage.sprite = m_SpriteButtonHintGrayed;
      }
    }
  }

  /// <summary>
  /// Works only in EditMode with a hint available. It picks a random order that is neither forced
  /// nor already hinted, moves it onto its solution cell, colours that cell, then locks hints again
  /// and restarts both counters.
  /// </summary>
  public void OnShowHint()
  {
    if (m_Status != EStatus.EditMode)
    {
      return;
    }

    if(!m_HintAvailable)
    {
      // Play unavailable sound
      CGlobalVar.m_AudioController.PlaySoundFX(CAudioController.ESound.HintUnavailable);
      return;
    }
    
    // When every non-forced order has already been hinted, nothing happens and the hint stays
    // available.
    int NbHintableOrders = 0;
    for (int i = 0; i < m_NbOrdersInUse; i++)
    {
      // Forced orders are not counted
      if (m_Orders[i].m_Data.m_Type != COrder.EType.SetDirectionForced)
      {
        if(!m_Orders[i].AlreadyHinted())
        {
          NbHintableOrders++;
        }
      }
    }
    if(NbHintableOrders < 1)
    {
      // Player's a dick!
      return;
    }

    // Random.Range with int arguments excludes the upper bound, so RandId runs from 0 to
    // NbHintableOrders-1 and picks one of the orders that are neither forced nor already hinted.
    int RandId = Random.Range(0, NbHintableOrders);
    int OrderId = -1; // The shown order
    int OrderCounter = 0;
    // Example: with three hintable orders and RandId 1, the second hintable order in array order
    // is chosen.
    for (int i = 0; i < m_NbOrdersInUse && OrderId < 0; i++)
    {
      if (m_Orders[i].m_Data.m_Type != COrder.EType.SetDirectionForced)
      {
        if (!m_Orders[i].AlreadyHinted())
        {
          if (OrderCounter == RandId)
          {
            OrderId = i;
          }
          OrderCounter++;
        }
      }
    }
    if (OrderId < 0)
    {
      return;
    }
    
    COrder Order = m_Orders[OrderId];
    // A placed order on the wrong cell goes back to its bank first, so the next block places it on
    // its solution.
    if(Order.GetStatus() == COrder.EStatus.Set)
    {
      CCell CurrentCell = m_UICanvasGrid.GetCell(Order.GetCurrentCell());
      if (CurrentCell.m_i != Order.m_Data.m_SolutionCell.x || CurrentCell.m_j != Order.m_Data.m_SolutionCell.y)
      {
        Order.SendBackToBank();
      }
    }

    // An order already on its solution cell skips this block and is only highlighted again.
    if(Order.GetStatus() != COrder.EStatus.Set)
    {
      // Check if another Order is on the solution cell
      COrder OrderInSolutionCell = GetOrderPutOnCell(Order.m_Data.m_SolutionCell);
      // Whatever occupies the solution cell, forced or not, is sent back to its bank, and that
      // bank's counter is refreshed.
      if (null != OrderInSolutionCell)
      {
        // Send back to bank
        OrderInSolutionCell.SendBackToBank();
        UpdateBankNumber(OrderInSolutionCell.GetBank());
      }

      // After placing, the counter of the order's bank is refreshed to drop the moved order.
      CCell SolutionCell = m_UICanvasGrid.GetCell(Order.m_Data.m_SolutionCell.x, Order.m_Data.m_SolutionCell.y);
      Order.PutOnCell(SolutionCell);
      UpdateBankNumber(Order.GetBank());
    }

    // If the current selected bank is empty, maybe an other bank was emptied
    SelectFirstNonEmptyBank();

    // Make background red
    CCell CurrentCellOfOrder = m_UICanvasGrid.GetCell(Order.GetCurrentCell());
    CurrentCellOfOrder.SetColor();

    // Order "blinks"
    Order.AlreadyHinted(true);

    // Sound
    CGlobalVar.m_AudioController.PlaySoundFX(CAudioController.ESound.Hint);

    // Next hint needs a time/run counter reset
    HintSetAvailability(false);
    // Both counters restart, so the next hint needs 120 more seconds in EditMode or three more
    // runs.
    m_NbRunsSinceLastHint = 0;
    m_ElapsedTimeSinceLastHint = 0;
  }
}
