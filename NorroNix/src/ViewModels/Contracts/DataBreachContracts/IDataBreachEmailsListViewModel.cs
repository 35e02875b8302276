/*
 * Contract for the view model that lists the tracked email addresses and their breach data. It
 * must handle GetBreachesSuccessMessage and SignInSuccess messages. Its commands cover adding an
 * email, opening breaches, going back, showing info and upgrading.
 */
using NorroNix.Domain.Dto.Breaches;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Dto;
using NorroNix.ViewModels.Base;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace NorroNix.ViewModels.Contracts.DataBreachContracts
{
    public interface IDataBreachEmailsListViewModel : Base.IViewModel, INotifyPropertyChanged,
        IMessageHandler<GetBreachesSuccessMessage>,
        IMessageHandler<SignInSuccess>
    {
        ICommand AddNewEmailCommand { get; }
        ICommand UpgradeCommand { get; set; }
        ICommand AdvancedInfoCommand { get; set; }
        bool EmailExists { get; set; }
        bool IsFreeUser { get; set; }
        /// <summary>
        /// This collection is get-only, unlike Breaches, so callers using this contract can change
        /// its items but cannot replace the collection.
        /// </summary>
        ObservableCollection<BreachEmailDto> EmailList { get; }
        ICommand GoBackCommand { get; }
        IList<EmailBreaches> Breaches { get; set; }
        ICommand GoToInfoViewCommand { get; }
        ICommand OpenBreachesCommand { get; }
    }
}
