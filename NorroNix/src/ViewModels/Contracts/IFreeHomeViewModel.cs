namespace NorroNix.ViewModels.Contracts
{
    /// <summary>
    /// The home screen of a free user.
    /// </summary>
    public interface IFreeHomeViewModel : IBaseHomeViewModel
    {
    }
}
