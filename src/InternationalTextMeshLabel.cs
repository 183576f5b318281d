/*
 * Does the same as the UI label but for a TextMesh: on Start it sets the localized font and text
 * for m_key, optionally upper- or lower-cased. A missing key shows only the bare marker.
 */
using UnityEngine;

public class InternationalTextMeshLabel : MonoBehaviour
{
	public string m_key;
	
	enum caseFormat {Original=0, Uppercase=1, Lowercase=2}
	[SerializeField] private caseFormat useCase = caseFormat.Original;

	private void Start () {
		TextMesh tm = GetComponent<TextMesh>();
		if (tm) {
			Font font = LocalizationManager.GetInstance().GetFont();
            if(font != null)
            {
                tm.font = font;
            }

			string txt = LocalizationManager.GetInstance().GetText(m_key);
			if (useCase == caseFormat.Uppercase) {
				txt = txt.ToUpper();
			} else if (useCase == caseFormat.Lowercase) {
				txt = txt.ToLower();
			}
			tm.text = txt;
		}
	}
}
