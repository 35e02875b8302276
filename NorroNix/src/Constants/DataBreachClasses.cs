/*
 * Lowercase string keys for categories of exposed data, e.g. CreditCard is "cc" and
 * SocialSecurityNumber is "ssn".
 */
namespace NorroNix.Constants;

public static class DataBreachClasses
{
    public const string Email = "email";
    public const string UserName = "username";
    public const string Password = "password";
    public const string CreditCard = "cc";
    public const string IdDocuments = "id documents";
    public const string SocialSecurityNumber = "ssn";
}
