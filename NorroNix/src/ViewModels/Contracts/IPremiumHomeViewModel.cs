namespace NorroNix.ViewModels.Contracts
{
    /// <summary>
    /// The home screen of a paying user.
    /// </summary>
    public interface IPremiumHomeViewModel : IBaseHomeViewModel
    {
    }
}
