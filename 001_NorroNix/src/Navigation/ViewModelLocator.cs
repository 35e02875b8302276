using System;
using NorroNix.Domain.Enums;
using NorroNix.ViewModels.Base;
using NorroNix.ViewModels.Contracts;
using NorroNix.ViewModels.Contracts.AtlasShield;
using NorroNix.ViewModels.Contracts.DataBreachContracts;
using NorroNix.ViewModels.Contracts.Referral;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.Navigation
{
    public class ViewModelLocator : IViewModelLocator
    {
        private readonly IServiceProvider _serviceProvider;

        public ViewModelLocator(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Starts the view model's Initialize on every hand-out, without waiting for it: nothing
        /// else calls it.
        /// </summary>
        public T GetViewModel<T>() where T : IViewModel
        {
            var viewModel = _serviceProvider.GetRequiredService<T>();
            _ = viewModel.Initialize();
            return viewModel;
        }

        public IViewModel GetViewModel(ViewModelEnum viewModelEnum)
        {
            return viewModelEnum switch
            {
                ViewModelEnum.AssistantViewModel or ViewModelEnum.Assistant or ViewModelEnum.AssistantView
                    or ViewModelEnum.AssistantMainViewModel => GetViewModel<IAssistantViewModel>(),
                ViewModelEnum.DataBreachViewModel or ViewModelEnum.DataBreachDetails => GetViewModel<IDataBreachViewModel>(),
                ViewModelEnum.DataBreachInfoViewModel or ViewModelEnum.DataBreachInfo => GetViewModel<IDataBreachInfoViewModel>(),
                ViewModelEnum.DataBreachEmailListViewModel or ViewModelEnum.Home => GetViewModel<IDataBreachEmailsListViewModel>(),
                ViewModelEnum.ProtectMyDevicesViewModel or ViewModelEnum.ProtectMyDevicesInfoViewModel => GetViewModel<IProtectMyDevicesViewModel>(),
                ViewModelEnum.PremiumHomeViewModel => GetViewModel<IPremiumHomeViewModel>(),
                ViewModelEnum.FreeHomeViewModel => GetViewModel<IFreeHomeViewModel>(),
                ViewModelEnum.SettingsViewModel or ViewModelEnum.SettingsView => GetViewModel<ISettingsViewModel>(),
                ViewModelEnum.ReferralViewModel or ViewModelEnum.ReferralView => GetViewModel<IReferralViewModel>(),
                ViewModelEnum.AtlasShieldViewModel or ViewModelEnum.ShieldViewModel => GetViewModel<IAtlasShieldViewModel>(),
                _ => throw new ArgumentOutOfRangeException(nameof(viewModelEnum), viewModelEnum, null)
            };
        }
    }
}
