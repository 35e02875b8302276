/*
 * Contract for the support view model. All of its six members are commands bound by the view, for
 * app links, the help center and the legal pages.
 */
using NorroNix.ViewModels.Base;
using System.ComponentModel;
using System.Windows.Input;

namespace NorroNix.ViewModels.Contracts
{
    public interface ISupportViewModel : Base.IViewModel, INotifyPropertyChanged
    {
        ICommand AndroidApp { get; }
        ICommand LinuxAppCommand { get; }
        ICommand HelpCenter { get; }
        ICommand IosApp { get; }
        ICommand PrivacyPolicy { get; }
        ICommand TermsOfService { get; }
    }
}
