/*
 * String constants naming continents; comparisons use the value, not the member name, e.g. Oceania
 * holds "Australia".
 */
namespace NorroNix.Constants;

public static class Continents
{
    public const string Europe = "Europe";
    public const string Asia = "Asia";
    public const string NorthAmerica = "North America";
    public const string Oceania = "Australia";
    public const string SouthAmerica = "South America";
    public const string Africa = "Africa";
    public const string Antarctica = "Antarctica";
}
