// Replacement for the Precise Locale plug-in: the currency of the system's region, from LANG.
using System.Globalization;

public static class PreciseLocale
{
    public static string GetCurrencyCode()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        return culture.IsNeutralCulture || culture.Name.Length == 0 ? "" : new RegionInfo(culture.Name).ISOCurrencySymbol;
    }
}
