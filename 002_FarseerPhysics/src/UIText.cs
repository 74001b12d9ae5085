/*
 * Generic TextMeshPro label that takes the component from its own object and resolves a service of
 * type T under the inspector-set name. On each service change it asks GetText for a string and
 * writes it unescaped through StringHelper.Unescape. The base GetText returns null, so subclasses
 * must override it to show anything.
 */
using System.Collections;
using TordeRel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIText<T> : InitializationBehaviour
{
	protected TextMeshProUGUI tmProText;

	[SerializeField]
	private string serviceName;

	[Injected]
	protected T service;

	protected override IEnumerable AwakeEx()
	{
		tmProText = GetComponent<TextMeshProUGUI>();

		yield return WaitAll(
			base.AwakeEx(),
			GetService (out service, serviceName));
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();
		UpdateText();
	}	

	protected void UpdateText()
	{
		var text = GetText(service);

		// A null string leaves the label as it is; this is always the case in the base class.
		if (text != null && tmProText != null)
		{
			tmProText.text = string.Empty;
			tmProText.text = StringHelper.Unescape(text);
		}
	}

	protected virtual string GetText(T service)
	{
		return null;
	}
}
