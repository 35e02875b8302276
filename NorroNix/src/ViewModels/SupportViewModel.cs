/*
 * Exposes support-page commands, each of which opens a fixed external web page through the browser
 * service. Every command except the Linux one then records its own analytics event. The six
 * commands are created once in the constructor and exposed through get-only properties, so the
 * view can bind and execute them but cannot replace them.
 */
using System.Windows.Input;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Services;
using NorroNix.ViewModels.Base;
using NorroNix.ViewModels.Contracts;
using GalaSoft.MvvmLight.Command;

namespace NorroNix.ViewModels
{
    public class SupportViewModel : ViewModelBase, ISupportViewModel
    {
        #region Dependencies

        private readonly IAnalyticsService _analyticsService;

        private readonly IBrowserService _browserService;

        #endregion

        #region Constructors

        public SupportViewModel(IBrowserService browserService, IAnalyticsService analyticsService)
        {
            _browserService = browserService;
            _analyticsService = analyticsService;

            // Each RelayCommand wraps one parameterless method with no can-execute check, so the
            // commands are always enabled and ignore any command parameter.
            HelpCenter = new RelayCommand(GoToHelpCenterPage);
            PrivacyPolicy = new RelayCommand(GoToPrivacyPolicyPage);
            TermsOfService = new RelayCommand(GoToTermsOfServicePage);
            AndroidApp = new RelayCommand(GoToAndroidAppPage);
            IosApp = new RelayCommand(GoToIosAppPage);
            LinuxAppCommand = new RelayCommand(GoToLinuxAppPage);
        }

        #endregion

        #region ISupportViewModel SupportView Support

        public ICommand AndroidApp { get; }

        public ICommand HelpCenter { get; }

        public ICommand IosApp { get; }

        public ICommand LinuxAppCommand { get; }

        public ICommand PrivacyPolicy { get; }

        public ICommand TermsOfService { get; }

        private void GoToAndroidAppPage()
        {
            // The event is recorded only after OpenBrowser returns; if opening the page throws,
            // android_download is not recorded. The other recording commands follow the same
            // order.
            _browserService.OpenBrowser("https://play.google.com/store/apps/details?id=APP_ID_PLACEHOLDER&referrer=REFERRER_PLACEHOLDER");
            _analyticsService.RecordEvent(new AnalyticsEvent("android_download"));
        }

        private void GoToHelpCenterPage()
        {
            _browserService.OpenBrowser("https://help.productsite.example/hc");
            _analyticsService.RecordEvent(new AnalyticsEvent("help_center_click"));
        }

        private void GoToIosAppPage()
        {
            _browserService.OpenBrowser("https://apps.apple.com/US/app/idAPP_ID_PLACEHOLDER?mt=8");
            _analyticsService.RecordEvent(new AnalyticsEvent("ios_download"));
        }

        private void GoToLinuxAppPage()
        {
            // Only opens the page; unlike the other commands, no analytics event is recorded here.
            _browserService.OpenBrowser("https://productsite.example/vpn-for-linux");
        }

        private void GoToPrivacyPolicyPage()
        {
            // The utm_medium and utm_source query values tag the visit as coming from the Windows
            // support view.
            _browserService.OpenBrowser(
                "https://productsite.example/privacy-policy?utm_medium=Windows&utm_source=Support");
            _analyticsService.RecordEvent(new AnalyticsEvent("privacy_policy_click"));
        }

        private void GoToTermsOfServicePage()
        {
            // Uses the same campaign tags as the privacy policy link, so visits from both links
            // are attributed to this support view.
            _browserService.OpenBrowser(
                "https://productsite.example/terms-of-service?utm_medium=Windows&utm_source=Support");
            _analyticsService.RecordEvent(new AnalyticsEvent("tos_click"));
        }

        #endregion
    }
}
