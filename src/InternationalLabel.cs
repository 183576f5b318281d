/*
 * Fills a UI Text on Start with the localized string for m_key, switching to the language's font
 * when one is configured and applying the chosen case. A missing key shows the not-found marker
 * followed by the key.
 */
using UnityEngine;
using UnityEngine.UI;

public class InternationalLabel : MonoBehaviour
{
	public string m_key;
	
	// Not including natural, as those should always be already formatted
	public enum caseFormat {Original=0, Uppercase=1, Lowercase=2, CapitalizeFirst=3}
	[SerializeField] private caseFormat useCase = caseFormat.Original;

	private void Start () {
		Text tm = GetComponent<Text>();
		if (tm) {
			Font font = LocalizationManager.GetInstance().GetFont();
			if (font != null)
			{
				tm.font = font;
			}
			
			string txt = LocalizationManager.GetInstance().GetText(m_key);
			if (!txt.Equals(LocalizationManager.KeyNotFoundString))
			{
				tm.text = ChangeCase(txt, useCase);
			}
			else
			{
				tm.text = LocalizationManager.KeyNotFoundString + m_key;
			}
		}
	}

	public static string ChangeCase(string text, caseFormat useCase)
	{
		if (useCase == caseFormat.Uppercase)
		{
			text = text.ToUpper();
		}
		else if (useCase == caseFormat.Lowercase)
		{
			text = text.ToLower();
		}
		else if (useCase == caseFormat.CapitalizeFirst)
		{
			if (text.Length > 1)
			{
				// Example: "hELLO" becomes "Hello". One-character or empty text is only
				// upper-cased.
				text = text[0].ToString().ToUpper() + text.Substring(1, text.Length-1).ToLower();
			}
			else
			{
				text = text.ToUpper();
			}
		}

		return text;
	}
}
