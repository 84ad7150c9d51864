// Stand-in of the SystemLocaleWrapper plug-in: the system culture's name.
using System.Globalization;

public static class SystemLocaleWrapper
{
	public static string GetPreferredLocale() {
		return CultureInfo.CurrentCulture.Name;
	}
}
