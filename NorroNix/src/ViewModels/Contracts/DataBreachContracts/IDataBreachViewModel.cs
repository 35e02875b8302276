/*
 * Contract for the view model that shows the breaches of one email address, split into unresolved
 * and resolved lists with their existence flags and an unresolved count. It must handle six
 * message types covering breach resolution, email removal, opening a breach email and fetched
 * breach data. Each command here has a public setter, so the implementation or its owner can
 * assign commands after construction.
 */
using NorroNix.Domain.Dto.Breaches;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Dto;
using NorroNix.ViewModels.Base;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace NorroNix.ViewModels.Contracts.DataBreachContracts
{
    public interface IDataBreachViewModel : Base.IViewModel, INotifyPropertyChanged,
        IMessageHandler<FailedToResolveBreach>,
        IMessageHandler<BreachResolved>,
        IMessageHandler<EmailRemovedMessage>,
        IMessageHandler<FailedToRemoveEmail>,
        IMessageHandler<OpenBreachEmailMessage>,
        IMessageHandler<GetBreachesSuccessMessage>
    {
        ICommand RemoveEmailCommand { get; set; }
        /// <summary>
        /// Both breach collections are get-only through this contract. Callers change their
        /// contents in place, and the collections raise their own change events.
        /// </summary>
        ObservableCollection<BreachItemDto> UnresolvedBreachesList { get; }
        ObservableCollection<BreachItemDto> ResolvedBreachesList { get; }
        EmailBreaches BreachInfo { get; set; }
        ICommand GoBackCommand { get; set; }
        ICommand OpenPremiumDialogCommand { get; set; }
        bool GrayOut { get; set; }
        bool IsFreeUser { get; set; }
        bool IsUnresolvedBreachesExist { get; set; }
        bool IsResolvedBreachesExist { get; set; }
        string Email { get; set; }
        ICommand ResolveBreachCommand { get; set; }
        bool IsResolvedEnabled { get; set; }
        ICommand ShowResolvedBreachesCommand { get; set; }
        ICommand ShowUnResolvedBreachesCommand { get; set; }
        /// <summary>
        /// This value is a separate settable property, not computed from UnresolvedBreachesList, so
        /// keeping the two consistent is up to the implementation.
        /// </summary>
        int UnresolvedCount { get; set; }
    }
}
