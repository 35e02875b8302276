/*
 * Login flow steps; Initial, value 0, is the default for an unset field.
 */
namespace NorroNix.Enums;

public enum CurrentLoginStep
{
    Initial,
    Login,
    Verify,

    CodeVerify,

    ApplicationRestriction
}
