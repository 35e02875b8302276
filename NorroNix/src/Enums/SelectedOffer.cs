/*
 * Offer choices; None, value 0, is the default for an unset field.
 */
namespace NorroNix.Enums;

public enum SelectedOffer
{
    None,
    Monthly,
    Yearly,
    Best
}
