using System.Windows.Input;

namespace NorroNix.Dto;

/// <summary>
/// One breach row of an e-mail's breach screen. Each data-class field holds its tag when the breach
/// leaked that kind of data, otherwise null.
/// </summary>
public class BreachItemDto
{
    public string BreachName { get; set; }

    public string CreditCard { get; set; }

    public string DateTime { get; set; }

    public string Email { get; set; }

    public int Id { get; set; }

    public string IdDocuments { get; set; }

    public bool IsActionNeeded { get; set; }

    public bool IsAdvancedInfoShown { get; set; }

    public bool IsResolved { get; set; }

    public ICommand OpenPremiumDialogCommand { get; set; }

    public string Password { get; set; }

    public ICommand ResolveBreachCommand { get; set; }

    public string SocialSecurityNumber { get; set; }

    public int UsersAffected { get; set; }

    public string UserName { get; set; }
}
