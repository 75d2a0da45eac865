/*
 * Builds the playing grid of a level on a UI canvas. On Awake it reads the level XML named by
 * CGlobalVar.m_LevelToLoad, sizes and pads the cell array from the ground nodes, and hands sheep,
 * orders, assets and walls to m_Level. On Start it instantiates one cell prefab per non-Default
 * cell, centred in this canvas rect, and records each cell's world geometry. Each step runs once
 * behind its own flag, and Init relies on the cell types that InitFromXML has already set.
 * Afterwards, GetCell and GetCellPosition convert between screen positions and cell coordinates
 * using the layout values stored by Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

using PrinevoHelpers;

public class CCanvasGrid : MonoBehaviour
{
    /// <summary>
    /// Side of the grid kept for the barn. Init turns it into a 60-unit margin along X for Left or
    /// Right, or along Y for Top or Bottom.
    /// </summary>
    enum EBarnPosition
    {
        Top,
        Right,
        Bottom,
        Left
    };

    /// <summary>
    /// Grid size in cells. AllocGroundCells replaces these 6x6 values with the padded XML size
    /// before Init reads them.
    /// </summary>
    int m_WidthMax = 6;
    int m_HeightMax = 6;
    EBarnPosition m_BarnPosition = EBarnPosition.Top;

    /// <summary>
    /// Read from the Canvas in Init. Screen-pixel sizes are divided by it to get canvas units.
    /// </summary>
    float m_CanvasScaleFactor = 1f;
    /// <summary>
    /// Gap between neighbouring cells. Init divides it once by the scale factor, so from then on it
    /// is in canvas units.
    /// </summary>
    float m_SpaceBetweenCells = 2f;

    /// <summary>
    /// Row-major storage of m_WidthMax * m_HeightMax cells, indexed through GetCellIndex. Padding
    /// slots keep the Default type.
    /// </summary>
    CCell[]             m_CellsArray;

    /// <summary>
    /// World-space bounding box of all non-Default cells, widened in Init. The extreme starting
    /// values make sure the first cell replaces them.
    /// </summary>
    [NonSerialized]
    public float        m_CellsXMin = 10000000f;
    [NonSerialized]
    public float        m_CellsXMax = -10000000f;
    [NonSerialized]
    public float        m_CellsYMin = 10000000f;
    [NonSerialized]
    public float        m_CellsYMax = -10000000f;

    string              m_LevelName;

    bool                m_IsTutorial = false;
    string              m_TutorialStr;

    /// <summary>
    /// Run-once flags, one for InitFromXML and one for Init.
    /// </summary>
    bool                m_InitXMLLoaded = false;
    bool                m_InitReady = false;

    /// <summary>
    /// Side of one square cell as computed in Init, before division by the scale factor.
    /// GetCellSize returns it in canvas units.
    /// </summary>
    public float        m_CellSize;
    /// <summary>
    /// Anchored position of cell (0,0) relative to the grid centre. It is negative so that the grid
    /// ends up centred.
    /// </summary>
    float               m_FirstCellX;
    float               m_FirstCellY;
    public GameObject   m_PrefabCell;
    public GameObject   m_PrefabCellExitDeco;
    public GameObject   m_PrefabCellExitDecoOver;

    public CLevel       m_Level;
    /// <summary>
    /// Centre of this rect taken from its world corners. It is the origin used by GetCell(Vector3)
    /// and GetCellPosition.
    /// </summary>
    Vector2             m_GridCenterScreenSpace;

    /// <summary>
    /// Awake runs before Start, so cell types and level content exist by the time Init lays the
    /// cells out.
    /// </summary>
    void Awake()
    {
        InitFromXML();
    }

    /// <summary>
    /// Replaces the grid size and fills every slot with a new CCell of Default type, so each index
    /// holds an object before the XML sets types.
    /// </summary>
    void AllocGroundCells(int cxmax, int cymax)
    {
        m_WidthMax = cxmax;
        m_HeightMax = cymax;
        m_CellsArray = new CCell[m_WidthMax * m_HeightMax];
        for (int k = 0; k < m_WidthMax * m_HeightMax; k++)
            m_CellsArray[k] = new CCell();
    }

    void Start()
    {
        Init();
    }

    public bool IsTutorial()
    {
        return m_IsTutorial;
    }

    public string GetTutorialString()
    {
        return m_TutorialStr;
    }

    public Vector2Int GetGridSize()
    {
        return new Vector2Int(m_WidthMax, m_HeightMax);
    }

    public float GetSpaceBetweenCells()
    {
        return m_SpaceBetweenCells;
    }

    public float GetCellSize()
    {
        return m_CellSize / m_CanvasScaleFactor;
    }

    /// <summary>
    /// Fits square cells to the rect, then places them row by row with j = 0 at the bottom, since
    /// pos_y grows upward. Only cells with a type from the XML get objects and geometry.
    /// </summary>
    void Init()
    {
        if (m_InitReady)
            return;

        m_InitReady = true;
        Vector3[] cellCorners = new Vector3[4];
        Canvas canvas = this.GetComponent<Canvas>();

        m_CanvasScaleFactor = canvas.scaleFactor;
        m_SpaceBetweenCells /= m_CanvasScaleFactor;

        // Shared through CGlobalVar because GetCell(Vector3) and GetCellPosition read the factor
        // from there.
        CGlobalVar.m_CanvasScaleFactor = m_CanvasScaleFactor;

        RectTransform parentRT = this.transform as RectTransform;
        
        float barnSpaceX = 0f;
        float barnSpaceY = 0f;
        if (m_BarnPosition == EBarnPosition.Right || m_BarnPosition == EBarnPosition.Left)
        {
            barnSpaceX = 60f;
            barnSpaceY = 0f;
        }

        if (m_BarnPosition == EBarnPosition.Top || m_BarnPosition == EBarnPosition.Bottom)
        {
            barnSpaceX = 0f;
            barnSpaceY = 60f;
        }

        // Fit per axis: the scaled rect size minus the gaps and the barn margin, shared among the
        // cells. For example, scale 1, width 600, 6 columns, gap 2 and no X margin give (600 - 10)
        // / 6 = 98.3. Height 460 with 6 rows and the 60 margin gives (460 - 10 - 60) / 6 = 65.
        float cellsizex = (parentRT.rect.width*m_CanvasScaleFactor - (m_WidthMax - 1)*m_SpaceBetweenCells - barnSpaceX)  / m_WidthMax;
        float cellsizey = (parentRT.rect.height * m_CanvasScaleFactor - (m_HeightMax - 1) * m_SpaceBetweenCells - barnSpaceY) / m_HeightMax;

        // The smaller value keeps the cells square and inside the rect. In the example, 65 wins.
        cellsizex = cellsizex < cellsizey ? cellsizex : cellsizey;
        m_CellSize = cellsizex;

        // Minus half the span between the first and last cell centres, which centres the grid on
        // its anchor. With 6 columns of 65 and gap 2 this is -(325 + 10) / 2 = -167.5, and the
        // last column lands at -167.5 + 5 * 67 = 167.5.
        m_FirstCellX = -((cellsizex * (m_WidthMax - 1)) / m_CanvasScaleFactor + m_SpaceBetweenCells * (m_WidthMax - 1)) / 2f;
        m_FirstCellY = -((cellsizex * (m_HeightMax - 1)) / m_CanvasScaleFactor + m_SpaceBetweenCells * (m_HeightMax - 1)) /2f;

        float pos_y = m_FirstCellY;
        for (int j = 0; j < m_HeightMax; j++)
        {
            float pos_x = m_FirstCellX;
            for (int i = 0; i < m_WidthMax; i++)
            {
                // Default cells get no object, but pos_x still advances past them, so the other
                // cells keep their regular spacing.
                if (m_CellsArray[GetCellIndex(i, j)].m_Type != CCell.ECellType.Default)
                {
                    float zrot = m_CellsArray[GetCellIndex(i, j)].m_Rotation;
                    // Only exits have a rotation set from the XML. Ground cells keep 0, and the
                    // turn is about -Z.
                    Quaternion rot = Quaternion.AngleAxis(zrot, Vector3.back);

                    GameObject cellObject = Instantiate(m_PrefabCell, Vector3.zero, rot);

                    // we set appropriate size
                    cellObject.transform.SetParent(m_Level.m_LayerFloor.transform, true);

                    RectTransform rt = cellObject.transform as RectTransform;
                    rt.sizeDelta = new Vector2(cellsizex, cellsizex);
                    rt.anchoredPosition = new Vector2(pos_x, pos_y);

                    // we compute world corner in order to store min and max corners of all cells
                    // World corners feed the bounding box of all real cells and the per-cell
                    // centre and size used by CCell.IsInside.
                    rt.GetWorldCorners(cellCorners);
                    // Corners 0 and 2 sit diagonally opposite, so their midpoint is the centre.
                    // Abs keeps the size positive when a rotation swaps them.
                    Vector2 centerPos = (cellCorners[0]+cellCorners[2]) *0.5f;
                    Vector2 size = cellCorners[2] - cellCorners[0];
                    size.x = Mathf.Abs(size.x);
                    size.y = Mathf.Abs(size.y);

                    float tmp = centerPos.x - size.x / 2f;
                    if (tmp < m_CellsXMin)
                        m_CellsXMin = tmp;

                    tmp = centerPos.x + size.x / 2f;
                    if (tmp > m_CellsXMax)
                        m_CellsXMax = tmp;

                    tmp = centerPos.y - size.y / 2f;
                    if (tmp < m_CellsYMin)
                        m_CellsYMin = tmp;

                    tmp = centerPos.y + size.y / 2f;
                    if (tmp > m_CellsYMax)
                        m_CellsYMax = tmp;


                    GameObject exitDeco = null;
                    GameObject exitDecoOver = null;

                    // Only exits get the decoration pair. exitDeco is stored on the cell, while
                    // exitDecoOver is moved under this grid object and keeps its world position.
                    if (m_CellsArray[GetCellIndex(i, j)].m_Type == CCell.ECellType.Exit)
                    {
                        exitDeco = Instantiate(m_PrefabCellExitDeco, Vector3.zero, rot);
                        exitDecoOver = Instantiate(m_PrefabCellExitDecoOver, Vector3.zero, rot);

                        exitDeco.transform.SetParent(m_Level.m_LayerAssets.transform, true);
                        exitDecoOver.transform.SetParent(m_Level.m_LayerAssets.transform, true);

                        // Fixed aspect ratios scale the exit decoration up from the cell size.
                        float heightRatio = 472f / 138f;
                        // This reduces to 510 / 138, about 3.70, against 3.42 for the height. A
                        // 65-unit cell gets a decoration of about 240 x 222.
                        float widthRatio = heightRatio * 510f / 472f;

                        RectTransform exitDecoRT = exitDeco.transform as RectTransform;
                        exitDecoRT.sizeDelta = new Vector2(cellsizex * widthRatio, cellsizex * heightRatio);
                        exitDecoRT.anchoredPosition = new Vector2(pos_x, pos_y);

                        RectTransform exitDecoOverRT = exitDecoOver.transform as RectTransform;
                        exitDecoOverRT.sizeDelta = exitDecoRT.sizeDelta;
                        exitDecoOverRT.anchoredPosition = exitDecoRT.anchoredPosition;

                        exitDecoOver.transform.SetParent(this.gameObject.transform, true);
                    }


                    // Grid coordinates and world geometry are recorded only for non-Default cells.
                    m_CellsArray[GetCellIndex(i, j)].Set(cellObject, exitDeco, i, j, centerPos, size);
                }
                // One pitch per column: the gap plus the cell size in canvas units, for example 2
                // + 65 = 67. Rows use the same pitch, so the cells stay square.
                pos_x += m_SpaceBetweenCells + cellsizex / m_CanvasScaleFactor;
            }
            pos_y += m_SpaceBetweenCells + cellsizex / m_CanvasScaleFactor;
        }

        Vector3[] gridCorners = new Vector3[4];
        parentRT.GetWorldCorners(gridCorners);
        m_GridCenterScreenSpace = (gridCorners[0]+gridCorners[2])*0.5f;
    }


    /// <summary>
    /// Reads the level in two passes over the root's children. The first pass takes the grid size
    /// from the ground nodes, and the second places content at coordinates shifted by the padding
    /// offsets.
    /// </summary>
    public void InitFromXML()
    {
        if (m_InitXMLLoaded)
            return;

        m_InitXMLLoaded = true;

        string levelPath = "Levels/" + CGlobalVar.m_LevelToLoad;
        XmlHelper helper = new XmlHelper();
        
        helper.LoadXml(levelPath);

        XmlNode root = helper.FindNode("level");

        m_LevelName = XmlHelper.GetAttributeString(root, "displayname", "Level");
        Debug.Log("Loading XML level: '" + m_LevelName +"' from (" + levelPath + ")");

        // Any positive tutorial value marks a tutorial level. A missing attribute counts as 0.
        m_IsTutorial = XmlHelper.GetAttributeInt(root, "tutorial", 0) > 0;
        m_TutorialStr = XmlHelper.GetAttributeString(root, "tutorial_str", string.Empty);

        IEnumerator nodeEnumerator = root.GetEnumerator();
        // The size is the largest cx or cy plus 1, taken over ground nodes only. With no ground
        // nodes it stays 1 x 1 until padding.
        int groundWidth = 1;
        int groundHeight = 1;
        while (nodeEnumerator.MoveNext())
        {
            XmlNode node = (XmlNode)nodeEnumerator.Current;

            if (node.Name == "ground")
            {
                int cx = XmlHelper.GetAttributeInt(node, "cx", 0);
                int cy = XmlHelper.GetAttributeInt(node, "cy", 0);

                if (cx + 1 > groundWidth)
                {
                    groundWidth = cx + 1;
                }

                if (cy + 1 > groundHeight)
                {
                    groundHeight = cy + 1;
                }
            }
        }

        int offsetx = 0;
        int offsety = 0;

        // Narrow levels are padded to 7 columns when the width is odd and 8 when it is even, so
        // the spare space splits evenly. Width 3 gets offset 2 in 7 columns; width 4 gets offset 2
        // in 8.
        if (groundWidth < 8)
        {
            if ((groundWidth % 2) > 0)
            {
                offsetx = (7 - groundWidth) / 2;
                groundWidth = 7;
            }
            else
            {
                offsetx = (8 - groundWidth) / 2;
                groundWidth = 8;
            }
        }

        // Height is padded the same way to 5 or 6 rows. Height 3 gets offset 1 in 5 rows; height 2
        // gets offset 2 in 6.
        if (groundHeight < 6)
        {
            if ((groundHeight % 2) > 0)
            {
                offsety = (5 - groundHeight) / 2;
                groundHeight = 5;
            }
            else
            {
                offsety = (6 - groundHeight) / 2;
                groundHeight = 6;
            }
        }

        AllocGroundCells(groundWidth, groundHeight);

        // The enumerator is restarted for the second pass, and every child's coordinates are
        // shifted by the offsets.
        nodeEnumerator = root.GetEnumerator();
        while (nodeEnumerator.MoveNext())
        {
            XmlNode node = (XmlNode)nodeEnumerator.Current;
            
            int cellX = offsetx + XmlHelper.GetAttributeInt(node, "cx", 0);
            int cellY = offsety + XmlHelper.GetAttributeInt(node, "cy", 0);

            // The angle is read as an integer. Values within 5 degrees of 90, 180 or 270 give
            // Right, Down or Left, and anything else stays Top: 92 gives Right, 45 gives Top.
            float rawAngle = XmlHelper.GetAttributeInt(node, "rot", 0);
            CGlobalVar.EDirection rot = CGlobalVar.EDirection.Top;
            if (Mathf.Abs(rawAngle - 90.0f) < 5)
            {
                rot = CGlobalVar.EDirection.Right;
            }
            if (Mathf.Abs(rawAngle - 180.0f) < 5)
            {
                rot = CGlobalVar.EDirection.Down;
            }
            if (Mathf.Abs(rawAngle - 270.0f) < 5)
            {
                rot = CGlobalVar.EDirection.Left;
            }

            // Each node name maps to a cell type, sheep, order, asset or wall. A name that matches
            // none of them is skipped.
            if (node.Name == "ground")
            {
                m_CellsArray[GetCellIndex(cellX, cellY)].SetType(CCell.ECellType.Ground);
            }
            else
            if (node.Name == "pj1")
            {
                m_Level.AddSheep(CSheep.EType.Green, rot, new Vector2Int(cellX, cellY));
            }
            else
            if (node.Name == "pj2")
            {
                m_Level.AddSheep(CSheep.EType.Blue, rot, new Vector2Int(cellX, cellY));
            }
            else
            if (node.Name == "pj3")
            {
                m_Level.AddSheep(CSheep.EType.Red, rot, new Vector2Int(cellX, cellY));
            }
            else
            if (node.Name == "exit")
            {
                m_CellsArray[GetCellIndex(cellX, cellY)].SetType(CCell.ECellType.Exit);
                // Exits keep the raw angle rather than the snapped direction, and Init uses it for
                // the cell and decoration rotation.
                m_CellsArray[GetCellIndex(cellX, cellY)].m_Rotation = rawAngle;
            }
            else if (node.Name == "arrow")
            {
                m_Level.AddOrder(COrder.EType.SetDirection, rot, new Vector2Int(cellX, cellY));
            }
            else if (node.Name == "arrow_green")
            {
                m_Level.AddOrder(COrder.EType.SetDirectionGreen, rot, new Vector2Int(cellX, cellY));
            }
            else if (node.Name == "arrow_blue")
            {
                m_Level.AddOrder(COrder.EType.SetDirectionBlue, rot, new Vector2Int(cellX, cellY));
            }
            else if (node.Name == "arrow_red")
            {
                m_Level.AddOrder(COrder.EType.SetDirectionRed, rot, new Vector2Int(cellX, cellY));
            }
            else if (node.Name == "arrow_jump")
            {
                m_Level.AddOrder(COrder.EType.SetDirectionBlueJump, rot, new Vector2Int(cellX, cellY));
            }
            else if (node.Name == "order_zebra")
            {
                m_Level.AddOrder(COrder.EType.SetDirectionForced, rot, new Vector2Int(cellX, cellY));
            }
            else
            if (node.Name == "order_shoot")
            {
                m_Level.AddOrder(COrder.EType.Shoot, rot, new Vector2Int(cellX, cellY));
            }
            else if (node.Name == "hostage")
            {
                m_Level.AddAsset(CAsset.EType.Hostage, rot, new Vector2Int(cellX, cellY));
            }
            else if (node.Name == "badguy")
            {
                m_Level.AddAsset(CAsset.EType.BadFarmer, rot, new Vector2Int(cellX, cellY));
            }
            else if (node.Name == "hole")
            {
                // Holes ignore the rot attribute and get a random direction.
                m_Level.AddAsset(CAsset.EType.Hole, CGlobalVar.GetRandomDirection(), new Vector2Int(cellX, cellY));
            }
            else if (node.Name == "water1")
            {
                m_Level.AddAsset(CAsset.EType.Water1, rot, new Vector2Int(cellX, cellY));
            }
            else if (node.Name == "water2")
            {
                m_Level.AddAsset(CAsset.EType.Water2, rot, new Vector2Int(cellX, cellY));
            }
            else if (node.Name == "water3")
            {
                m_Level.AddAsset(CAsset.EType.Water3, rot, new Vector2Int(cellX, cellY));
            }
            else if (node.Name == "water4")
            {
                m_Level.AddAsset(CAsset.EType.Water4, rot, new Vector2Int(cellX, cellY));
            }
            else if (node.Name == "wall")
            {
                Vector2Int cell1 = new Vector2Int(cellX, cellY);
                Vector2Int cell2 = new Vector2Int(cellX, cellY);

                // cx2 and cy2 default to -1, which leaves that coordinate of the second cell equal
                // to the first. The padding offset is added only when a value is given.
                int cx2 = XmlHelper.GetAttributeInt(node, "cx2", -1);
                int cy2 = XmlHelper.GetAttributeInt(node, "cy2", -1);
                if (cx2 >= 0)
                {
                    cell2.x = offsetx + cx2;
                }
                if (cy2 >= 0)
                {
                    cell2.y = offsety + cy2;
                }

                m_Level.AddWall(cell1, cell2);
            }
        }
    }
    /// <summary>
    /// Row-major index: with 8 columns, cell (3, 2) is 2 * 8 + 3 = 19.
    /// </summary>
    int        GetCellIndex(int x, int y)
    {
        return y * m_WidthMax + x;
    }

    /// <summary>
    /// Returns null both outside the array and on Default cells, so callers treat padding like
    /// off-grid space.
    /// </summary>
    public  CCell GetCell(int cx, int cy)
    {
        if (cx < 0 || cy < 0 || cx >= m_WidthMax || cy >= m_HeightMax)
        {
            return null;
        }

        CCell ret = m_CellsArray[GetCellIndex(cx, cy)];
        if (ret == null || ret.m_Type == CCell.ECellType.Default)
        {
            return null;
        }
        return ret;
    }

    public CCell GetCell(Vector2Int cc)
    {
        return GetCell(cc.x, cc.y);
    }

    /// <summary>
    /// Maps a screen position to a cell. It moves the origin to the grid centre, converts to canvas
    /// units and measures from cell (0,0)'s centre. It then adds half a pitch so cell boundaries
    /// fall on whole numbers before dividing by the pitch.
    /// </summary>
    public CCell GetCell(Vector3 posScreenSpace)
    {
        Vector3 p = posScreenSpace;

        p.x -= m_GridCenterScreenSpace.x;
        p.y -= m_GridCenterScreenSpace.y;

        p.x /= CGlobalVar.m_CanvasScaleFactor;
        p.y /= CGlobalVar.m_CanvasScaleFactor;

        p.x -= m_FirstCellX;
        p.y -= m_FirstCellY;

        // Example: first X -167.5, pitch 67, and a point 130 left of centre give (-130 + 167.5 +
        // 33.5) / 67 = 1.06, which is column 1.
        p.x += (m_SpaceBetweenCells + m_CellSize / m_CanvasScaleFactor) / 2;
        p.y += (m_SpaceBetweenCells + m_CellSize / m_CanvasScaleFactor) / 2;

        float i = p.x / (m_SpaceBetweenCells + m_CellSize / m_CanvasScaleFactor);
        float j = p.y / (m_SpaceBetweenCells + m_CellSize / m_CanvasScaleFactor);

        // Checked before the cast because (int) truncates toward zero, so -0.5 would otherwise
        // become column 0.
        if (i < 0 || j < 0)
        {
            return null;
        }
        else
        {
            return GetCell((int)i,(int)j);
        }
    }

    /// <summary>
    /// Inverse of GetCell(Vector3): returns the cell centre in screen space. In the example, cell
    /// (1, 0) at scale 1 lies 167.5 - 67 = 100.5 left of the grid centre.
    /// </summary>
    public   Vector2       GetCellPosition(Vector2Int cell)
    {
        Vector2 v = new Vector2();

        v.x = m_GridCenterScreenSpace.x + (m_FirstCellX + (cell.x * (m_SpaceBetweenCells + m_CellSize / m_CanvasScaleFactor))) * CGlobalVar.m_CanvasScaleFactor;
        v.y = m_GridCenterScreenSpace.y + (m_FirstCellY + (cell.y * (m_SpaceBetweenCells + m_CellSize / m_CanvasScaleFactor))) * CGlobalVar.m_CanvasScaleFactor;

        return v;
    }
}
