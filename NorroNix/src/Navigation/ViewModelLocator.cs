/*
 * Resolves view models from the dependency injection container, either by contract interface or by
 * a ViewModelEnum value that navigation code passes around. The enum overload maps each value to
 * its interface and hands it to the generic overload, so every view model comes back with the
 * lifetime its registration gives it.
 */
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

        public T GetViewModel<T>() where T : IViewModel
        {
            // GetRequiredService throws InvalidOperationException when T has no registration, so a
            // missing registration fails here instead of returning null.
            return _serviceProvider.GetRequiredService<T>();
        }

        public IViewModel GetViewModel(ViewModelEnum viewModelEnum)
        {
            // A value with no arm, such as a newly added enum member, throws
            // ArgumentOutOfRangeException, so a new screen needs both a registration and an arm
            // here.
            return viewModelEnum switch
            {
                ViewModelEnum.AssistantViewModel => GetViewModel<IAssistantViewModel>(),
                ViewModelEnum.DataBreachViewModel => GetViewModel<IDataBreachViewModel>(),
                ViewModelEnum.DataBreachInfoViewModel => GetViewModel<IDataBreachInfoViewModel>(),
                ViewModelEnum.DataBreachEmailListViewModel => GetViewModel<IDataBreachEmailsListViewModel>(),
                ViewModelEnum.ProtectMyDevicesViewModel => GetViewModel<IProtectMyDevicesViewModel>(),
                ViewModelEnum.PremiumHomeViewModel => GetViewModel<IPremiumHomeViewModel>(),
                ViewModelEnum.FreeHomeViewModel => GetViewModel<IFreeHomeViewModel>(),
                ViewModelEnum.SettingsViewModel => GetViewModel<ISettingsViewModel>(),
                ViewModelEnum.ReferralViewModel => GetViewModel<IReferralViewModel>(),
                ViewModelEnum.AtlasShieldViewModel => GetViewModel<IAtlasShieldViewModel>(),
                _ => throw new ArgumentOutOfRangeException(nameof(viewModelEnum), viewModelEnum, null)
            };
        }
    }
}
