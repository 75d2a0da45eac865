using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
/// A board piece (captive or farmer, hole or water) placed on the UI canvas, with its state, facing
/// and animation.
/// </summary>
public class CAsset : MonoBehaviour {
	public enum EType {
		Undef,			// undefined/unknown
		Hostage,		// sheep
		BadFarmer,		// farmer
		Hole,			// enemy hole (immutable)
		Water1,			// water cross (vertical)
		Water2,			// water cross (horizontal)
		Water3,			// water corner (from above - left)
		Water4,			// water corner (from above - right)
	};

	public enum EBadguyDeath {
		Shot,			// shot by a Hostage
		Pushed,			// pushed into Water or Hole by the sheep
	};

	public enum EStatus {
		Undef,			// undefined/unknown
		Set,			// just set, active
		Rescued,		// saved as Hostage
		Killed,			// killed
	};

	private enum EAnim {
		Idle,			// idle (wait)
		Shoot,			// shoot
		Explode,		// explode (being killed)
	};

	public CAssetData m_Data;							// Standard asset initial data
	public Vector2 m_CenterPosition;					// asset center (to refresh every change of resolution
	Vector2 m_Size;										// size in pixels considering screen height
	Vector2Int m_Cell;									// cell record to speed up

	Animator m_Animator;								// animator
	int m_AnimIdleUp;
	int m_AnimIdleDown;
	int m_AnimShootUp;
	int m_AnimShootDown;
	int m_AnimExplode;

	/// <summary>
	/// Starts as Set so a piece that is never given a status still counts as active and occupies
	/// its cell.
	/// </summary>
	EStatus m_Status = EStatus.Set;



	void Awake() {
		m_Data = new CAssetData();

		// if the asset has animator
		m_Animator = GetComponent<Animator>();
	}


	// Get ststus
	public EStatus GetStatus() {
		return m_Status;
	}


	// Get cell
	public Vector2Int GetCell() {
		return m_Cell;
	}


	// Check if it is active 
	public bool IsActive() {
		switch (m_Status) {
			case EStatus.Rescued:
				return false;
			case EStatus.Killed:
				return false;
		}
		return true;
	}


	// Set animation
	void SetAnim(EAnim Anim) {
		// Pieces without an Animator, such as holes and water, ignore every animation request.
		if (!m_Animator) {
			return;                                         // the object does not have animation
		}

		if (m_Data.m_Type == EType.BadFarmer) {
			if (Anim == EAnim.Idle) {
				switch (m_Data.m_Direction) {
					case CGlobalVar.EDirection.Top:
						m_Animator.Play(m_AnimIdleUp);
						break;
					case CGlobalVar.EDirection.Down:
						m_Animator.Play(m_AnimIdleDown);
						break;
					// Left and Right facings fall back to the upward idle clip.
					default:
						m_Animator.Play(m_AnimIdleUp);
						break;
				}
			}

			if (Anim == EAnim.Shoot) {
				switch (m_Data.m_Direction) {
					case CGlobalVar.EDirection.Top:
						m_Animator.Play(m_AnimShootUp);
						break;
					// There is only one shoot clip, so every facing plays it.
					default:
						m_Animator.Play(m_AnimShootUp);
						break;
				}
			}
			
			if (Anim == EAnim.Explode) {
				m_Animator.Play(m_AnimExplode);
			}
		}
		
		if (m_Data.m_Type == EType.Hostage) {
			if (Anim == EAnim.Idle) {
				m_Animator.Play(m_AnimIdleUp);
			}
			
			if (Anim == EAnim.Explode) {
				m_Animator.Play(m_AnimExplode);
			}
		}
	}


	// Initiale object as a Background
	public void Init(EType Type, CGlobalVar.EDirection Direction, EStatus Status, Vector2Int Cell, Vector2 Position, float CellSize) {
		m_Data.m_Type = Type;
		m_Data.m_Direction = Direction;
		m_Data.m_Cell = Cell;
		m_Status = Status;
		m_Cell = Cell;

		// Set initail position and size
		m_CenterPosition = Position;
		// The sprite's aspect ratio is kept and its longer side fits the cell, e.g. a 2x1 sprite
		// in a 100 px cell gets 100x50.
		Image AssetImage = gameObject.GetComponent<Image>();
		float ImageBoundsSizeX = AssetImage.sprite.bounds.size.x;
		float ImageBoundsSizeY = AssetImage.sprite.bounds.size.y;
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

		// Locate the Icon
		if (m_Data.m_Type == EType.BadFarmer) {
			// The farmer's first child is drawn 1 cell wide and 2.5 cells tall, raised 1.45 cells
			// above the piece's centre.
			Transform ChildTransform = gameObject.transform.GetChild(0);
			if (ChildTransform) {
				RectTransform ChildTransformRect = ChildTransform as RectTransform;

				ChildTransformRect.sizeDelta = new Vector2(CellSize, CellSize * 2.5f);
				ChildTransformRect.localPosition = new Vector2(0, CellSize * 1.45f);            // Vector2
			}
		}

		// Init animation
		if (m_Animator && (m_Data.m_Type == EType.BadFarmer)) {
			m_AnimIdleUp = Animator.StringToHash("BadGuyIdleUp");
			m_AnimIdleDown = Animator.StringToHash("BadGuyIdleDown");
			m_AnimShootUp = Animator.StringToHash("BadGuyShootUp");
			m_AnimExplode = Animator.StringToHash("BadGuyExplode");
			SetAnim(EAnim.Idle);
		}
		if (m_Animator && (m_Data.m_Type == EType.Hostage)) {
			m_AnimIdleUp = Animator.StringToHash("HostageWait");
			m_AnimExplode = Animator.StringToHash("HostageDeath");
			SetAnim(EAnim.Idle);
		}
	}


	// Check if the coordinates are inside
	public bool IsInside(Vector2 V) {
		float HalfX = m_Size.x / 2f;
		float HalfY = m_Size.y / 2f;
		// The hitbox is 95% of the drawn size, so a touch on the outer edge of the sprite is not
		// counted.
		bool InsideNarrow = true;						// <--- make hitbox smaller
		if (InsideNarrow) {
			HalfX = m_Size.x / 2f * 0.95f;
			HalfY = m_Size.y / 2f * 0.95f;
		}

		if ((V.x >= m_CenterPosition.x - HalfX) &&
		    (V.x <= m_CenterPosition.x + HalfX) &&
		    (V.y >= m_CenterPosition.y - HalfY) &&
			(V.y <= m_CenterPosition.y + HalfY)) {
			return true;
		}

		return false;
	}

	// Check if it is on the cell
	public bool IsOnCell(Vector2Int cell) {
		// Rescued or killed pieces no longer occupy their cell.
		if (m_Status != EStatus.Set) {
			return false;
		}

		if ((m_Cell.x == cell.x) && (m_Cell.y == cell.y)) {
			return true;
		}

		return false;		
	}

	// Check if it is in any of the visible cells for an enemy
	public bool IsInVisibleZone(Vector2Int cell) {
		// The zone is this cell plus two cells in the facing direction, e.g. a farmer at 3,2
		// facing Down sees 3,0 to 3,2. With no facing set, it sees only its own cell.
		Vector2Int FromCell = m_Cell;
		Vector2Int ToCell = m_Cell;
		switch (m_Data.m_Direction) {
			case CGlobalVar.EDirection.Top:
				ToCell.y += 2;
				break;
			case CGlobalVar.EDirection.Right:
				ToCell.x += 2;
				break;
			case CGlobalVar.EDirection.Down:
				FromCell.y -= 2;
				break;
			case CGlobalVar.EDirection.Left:
				FromCell.x -= 2;
				break;
		}

		if ((cell.x >= FromCell.x) && (cell.x <= ToCell.x)  && (cell.y >= FromCell.y) && (cell.y <= ToCell.y)) {
			return true;
		}

		return false;
	}

	// True if the cell is in-fornt of asset in the direction
	public bool IsInFront(Vector2Int cell) {
		// Unlike IsInVisibleZone, this has no distance limit and only covers the same row or
		// column beyond this cell.
		switch (m_Data.m_Direction) {
			case CGlobalVar.EDirection.Top:
				if ((cell.x == m_Cell.x) && (cell.y > m_Cell.y)) {
					return true;
				}
				break;
			case CGlobalVar.EDirection.Right:
				if ((cell.y == m_Cell.y) && (cell.x > m_Cell.x)) {
					return true;
				}
				break;
			case CGlobalVar.EDirection.Down:
				if ((cell.x == m_Cell.x) && (cell.y < m_Cell.y)) {
					return true;
				}
				break;
			case CGlobalVar.EDirection.Left:
				if ((cell.y == m_Cell.y) && (cell.x < m_Cell.x)) {
					return true;
				}
				break;
		}

		return false;
	}

	// When the sheep rescues a hostage
	public void OnSaved() {
		// only proceed with hostages
		if (m_Data.m_Type != EType.Hostage) {
			return;
		}
		// Stops a second rescue from playing the sound again.
		if (!IsActive()) {
			return;
		}

		CGlobalVar.m_AudioController.PlaySoundFX(CAudioController.ESound.HostageRescued);
		// The object is hidden at once; a killed piece instead stays visible until its death
		// animation calls AnimEventDeactivate.
		gameObject.SetActive(false);
		m_Status = EStatus.Rescued;
	}


	// When the hostage of the Badguy are killed
	public void OnKilled(EBadguyDeath DeathCause) {
		if ((m_Data.m_Type != EType.BadFarmer) && (m_Data.m_Type != EType.Hostage)) {
			return;
		}
		// Pieces that are already killed or rescued ignore further hits, so a death is never
		// counted or played twice.
		if (!IsActive()) {
			return;
		}

		if (m_Data.m_Type == EType.BadFarmer) {
			CGlobalVar.m_AudioController.PlaySoundFX(CAudioController.ESound.FarmerDeath);
			SetAnim(EAnim.Explode);
		}
		else {
			SetAnim(EAnim.Explode);
		}

		m_Status = EStatus.Killed;
	}

	// True if the object can be shot
	public bool CanBeShotByBullet() {
		if (m_Data.m_Type == EType.Hostage) {
			return true;
		}
		if (m_Data.m_Type == EType.BadFarmer) {
			return true;
		}

		return false;
	}

	// When the object is shot by a bullet
	public void OnHitByBullet() {
		OnKilled(EBadguyDeath.Shot);
	}

	// Shoot
	public void FireABullet() {
		if (m_Data.m_Type == EType.BadFarmer) {
			SetAnim(EAnim.Shoot);
		}
	}


	// Restsore the object when restart
	public void Reset() {
		// Only captives and farmers change state during play, so only they are restored here.
		if (m_Data.m_Type == EType.Hostage) {
			gameObject.SetActive(true);
			m_Status = EStatus.Set;
			SetAnim(EAnim.Idle);
		}
		if (m_Data.m_Type == EType.BadFarmer) {
			gameObject.SetActive(true);
			m_Status = EStatus.Set;
			SetAnim(EAnim.Idle);
		}
	}


	// When the death animation finishes (called by animator event)
	// Set the object inactive not to be shot by another bullet while it waits in the animation
	public void AnimEventDeactivate() {
		gameObject.SetActive(false);
	}
}
