/*
 * Records the button's 0-based level number and fills its child label, leaving it empty for video
 * or locked levels and otherwise showing the 1-based number.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class CButtonLevel : MonoBehaviour {
	int m_LevelNum;								// 0-based level number


	// Set a level number
	public void SetLevelNum(int Num, bool Locked, bool IsVideo) {
		m_LevelNum = Num;

		Text TextComponent = GetComponentInChildren<Text>();
		if (IsVideo) {
			if (TextComponent) {
				TextComponent.text = System.String.Empty;
			}
			return;
		}

		if (!Locked) {
			if (TextComponent) {
				// The label is 1-based, so level 0 reads "1".
				TextComponent.text = (m_LevelNum + 1).ToString();
			}
		}
		else {
			if (TextComponent) {
				TextComponent.text = System.String.Empty;
			}
		}
	}
}
