using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// Plays one-shot sound effects. Start registers it in CGlobalVar, so PlaySoundFX calls made before
/// Start will fail.
/// </summary>
public class CAudioController : MonoBehaviour {
	public enum ESound {
		LevelSuccess,				// Level success
		SheepJump,					// Sheep jumps over gap
		SheepBreakWood,				// Sheep breaks wood
		SheepShoot,					// Sheep shoot bullet
		SheepWater,					// Sheep falls into water
		SheepHole,					// Sheep falls into hole
		FarmerDeath,				// Farmer dies
		HostageRescued,				// Hostage is saved
		OrderPut,					// Order is placed
		OrderRemove,				// Order is removed
		OrderSelect,				// Order is selected from the spare piece
		Hint,						// Hint is shown
		HintUnavailable,			// Hint Button pressed, but there is no more hint 
	};

	AudioSource m_AudioSource;

	public AudioClip m_SoundLevelSuccess;
	public AudioClip m_SoundSheepJump;
	public AudioClip m_SoundSheepBreakWood;
	public AudioClip m_SoundSheepShoot;
	public AudioClip m_SoundSheepWater;
	public AudioClip m_SoundSheepHole;
	public AudioClip m_SoundSheepShotByFarmer;
	public AudioClip m_SoundFarmerDeath1;
	public AudioClip m_SoundFarmerDeath2;
	public AudioClip m_SoundFarmerDeath3;
	public AudioClip m_SoundHostageRescued;
	public AudioClip m_SoundOrderPut;
	public AudioClip m_SoundOrderRemove;
	public AudioClip m_SoundOrderSelect;
	public AudioClip m_SoundHint;


	void Start() {
		CGlobalVar.m_AudioController = this;
		m_AudioSource = gameObject.GetComponent<AudioSource>();		// this is Audio Source component
	}

	// Sound Effect
	public void PlaySoundFX(ESound Sound) {
		// When sounds are switched off, no clip is chosen and nothing plays.
		if (!CGlobalVar.AreSoundsEnabled()) {
			return;
		}

		AudioClip ThisClip = null;
		switch (Sound) {
			case ESound.LevelSuccess:
				ThisClip = m_SoundLevelSuccess;
				break;
			case ESound.SheepJump:
				ThisClip = m_SoundSheepJump;
				break;
			case ESound.SheepBreakWood:
				ThisClip = m_SoundSheepBreakWood;
				break;
			case ESound.SheepShoot:
				ThisClip = m_SoundSheepShoot;
				break;
			case ESound.SheepWater:
				ThisClip = m_SoundSheepWater;
				break;
			case ESound.SheepHole:
				ThisClip = m_SoundSheepHole;
				break;
			case ESound.FarmerDeath:
				// Range with int arguments excludes the upper bound, so each of the three death
				// clips has an equal chance.
				int RandNum = UnityEngine.Random.Range(0, 3);			// 0..2
				if (RandNum == 0) {
					ThisClip = m_SoundFarmerDeath1;
				}
				else if (RandNum == 1) {
					ThisClip = m_SoundFarmerDeath2;
				}
				else {
					ThisClip = m_SoundFarmerDeath3;
				}
				break;
			case ESound.HostageRescued:
				ThisClip = m_SoundHostageRescued;
				break;
			case ESound.OrderPut:
				ThisClip = m_SoundOrderPut;
				break;
			case ESound.OrderRemove:
				ThisClip = m_SoundOrderRemove;
				break;
			case ESound.OrderSelect:
				ThisClip = m_SoundOrderSelect;
				break;
			case ESound.Hint:
				ThisClip = m_SoundHint;
				break;
			case ESound.HintUnavailable:
				// HintUnavailable has no clip of its own and reuses the order-put sound.
				ThisClip = m_SoundOrderPut;
				break;
		}

		// A clip left unassigned in the inspector, or a missing AudioSource, is skipped without
		// any error.
		if ((ThisClip) && (m_AudioSource)) {
			m_AudioSource.PlayOneShot(ThisClip, 1.0f);
		}
	}
}
