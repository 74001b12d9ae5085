/*
 * Selectable that keeps a list of strings and one selected index into it, with -1 meaning no
 * selection.
 */
using System.Collections.Generic;
using UnityEngine.UI;

public class HorizontalListSelectable : Selectable
{
	int _selectedIndex = -1;
	public int selectedIndex
	{
		get
		{
			return _selectedIndex;
		}
		private set
		{
			if (_selectedIndex == value)
			{
				return;
			}
			_selectedIndex = value;
		}
	}

	public List<string> values = new List<string>();

	public string selectedValue
	{
		get
		{
			// Also null when the index lies past the end, which can happen if the public values
			// list is replaced or shortened directly.
			if (selectedIndex == -1)
			{
				return null;
			}
			else if (selectedIndex >= values.Count)
			{
				return null;
			}
			else
			{
				return values[selectedIndex];
			}

		}
		set
		{
			// Values not in the list are ignored; for duplicates, IndexOf selects the first match.
			if (!values.Contains(value))
			{
				return;
			}
			selectedIndex = values.IndexOf(value);
		}
	}

	public void SetValues(List<string> values)
	{
		this.values = values;
		if (values.Count == 0)
		{
			selectedIndex = -1;
		}
		else
		{
			selectedIndex = 0;
		}
	}
}
