using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// Plain data holder for a board piece's initial placement; each CAsset creates its own in Awake.
/// </summary>
public class CAssetData {
	public CAsset.EType m_Type;											// entity type
	public CGlobalVar.EDirection m_Direction;							// facing direction
	public Vector2Int m_Cell;											// cell position, like 3,2 (column,row)
}
