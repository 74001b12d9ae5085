/*
 * Localizes a TextMeshPro-backed text. It resolves the key through the Localizer, unescapes the
 * result and optionally upper-cases it. SetNewKey stores a new key and redraws immediately.
 */
using UnityEngine;
using TordeRel;

public class LocalizedTextMeshProText : UiTextMeshProText<Localizer>
{
	public bool upperCase;

	[SerializeField]
	private string key;
	
	protected override string GetText(Localizer localizer)
	{
		return GetLocalizedText (localizer);
	}
	
	string GetLocalizedText(Localizer localizer)
	{
		string key = GetKey ();
		// With no key, the text is blanked rather than asking the localizer.
		if (string.IsNullOrEmpty (key))
			return string.Empty;
		
		string text = StringHelper.Unescape( localizer.Text (key) );
		return PostProcess (text);
	}
	
	public virtual string GetKey()
	{
		return key;
	}
	
	/// <summary>
	/// Override point for further shaping of the text; the base version only applies upper-casing.
	/// </summary>
	protected virtual string PostProcess(string localizedText)
	{
		if (upperCase)
			return localizedText.ToUpper ();
		
		return localizedText;
	}

	public void SetNewKey (string key)
	{
		this.key = key;
		UpdateText ();
	}
}
