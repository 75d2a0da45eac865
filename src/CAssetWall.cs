using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
/// The two cells this fence stands between.
/// </summary>
public class CWallData {
	public Vector2Int m_Cell1;					// first cell (visible cell)
	public Vector2Int m_Cell2;					// second cell
}


public class CAssetWall : MonoBehaviour {
	public CWallData m_Data;					// Standard asset initial data
	public Sprite m_SpriteDefault;				// fence - default
	public Sprite m_SpriteBroken;				// fence broken

	public enum EStatus {
		Default,
		Broken,
	};

	EStatus m_Status;
	public Vector2 m_CenterPosition;			// asset center (to refresh every change of resolution
	/// <summary>
	/// Set from the sprite's aspect ratio, with the longer side equal to the cell size.
	/// </summary>
	Vector2 m_Size;								// size in pixels considering screen height
												// it is half-height size of a cell size



	void Awake() {
		m_Data = new CWallData();
	}


	// Initiale object as a Background
	public void Init(Vector2Int Cell1, Vector2Int Cell2, Vector2 Position, float CellSize) {
		m_Status = EStatus.Default;

		m_Data.m_Cell1 = Cell1;
		m_Data.m_Cell2 = Cell2;

		// Set initail position and size
		m_CenterPosition = Position;
		Image WallImage = gameObject.GetComponent<Image>();
		float ImageBoundsSizeX = WallImage.sprite.bounds.size.x;
		float ImageBoundsSizeY = WallImage.sprite.bounds.size.y;
		if (ImageBoundsSizeX >= ImageBoundsSizeY) {
			m_Size.x = CellSize;
			m_Size.y = m_Size.x * ImageBoundsSizeY / ImageBoundsSizeX;
		}
		else {
			m_Size.y = CellSize;
			m_Size.x = m_Size.y * ImageBoundsSizeX / ImageBoundsSizeY;
		}

		RectTransform TransformRect = gameObject.transform as RectTransform;
		TransformRect.sizeDelta = m_Size;                                // size in pixels
		TransformRect.position = m_CenterPosition;                       // Vector 2
	}


	// Check if it is broken
	public bool IsBroken() {
		if (EStatus.Broken == m_Status) {
			return true;
		}

		return false;
	}


	// Make the wall broken
	public void SetStatus(EStatus NewStatus) {
		// Does nothing when the status is unchanged, so the sprite is not reassigned needlessly.
		if (m_Status == NewStatus) {
			return;
		}

		m_Status = NewStatus;
		if (m_Status == EStatus.Broken) {
			Image WallImage = gameObject.GetComponent<Image>();
			WallImage.sprite = m_SpriteBroken;
		}
		if (m_Status == EStatus.Default) {
			Image WallImage = gameObject.GetComponent<Image>();
			WallImage.sprite = m_SpriteDefault;
		}
	}


	// Restore to initial position
	public void Reset() {
		// Going back to Default puts back the intact fence sprite.
		SetStatus(EStatus.Default);
	}
}
