/*
 * Unknown is 0, so a default-initialized value reads as Unknown.
 */
namespace NorroNix.Domain.Enums
{
    public enum ChoiceToRememberType
    {
        Unknown,
        
        NonRfcIpRangeDetected,
    }
}
