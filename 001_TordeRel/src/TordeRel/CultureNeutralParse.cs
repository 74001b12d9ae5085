using System.Globalization;

namespace TordeRel
{
	// Parses numbers written with a dot as decimal separator, whatever the machine's culture.
	public static class CultureNeutralParse
	{
		public static float Float(string value)
		{
			return float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
		}
	}
}
