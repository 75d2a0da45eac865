/*
 * Show starts a per-frame coroutine that slides m_UIImage to its local origin.
 */
using System.Collections.Generic;
using UnityEngine;

public class CCanvasCongratulation : MonoBehaviour {
	public GameObject m_UIImage;
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}

	System.Collections.IEnumerator SlideImageIn() {
        Vector3 target = Vector3.zero;
        while ( Vector3.Distance(m_UIImage.transform.localPosition, target) > 0.05f) {
            // Each frame closes a 10*deltaTime share of the remaining gap (about a sixth at 60
            // fps), so the motion eases out until it is within 0.05 units.
            m_UIImage.transform.localPosition = Vector3.Lerp(m_UIImage.transform.localPosition, target, 10 * Time.deltaTime);
            yield return null;
        }
    }
 	
	 public void Show() {
		 StartCoroutine(SlideImageIn());
	 }
}
