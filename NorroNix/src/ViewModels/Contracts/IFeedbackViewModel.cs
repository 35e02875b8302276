/*
 * Contract for the feedback page: CurrentStep holds a FeedbackStep, with commands named for each
 * step plus Back, Submit and SubmitAnotherFeedback. IsInputEmpty and IsCharactersExceeded expose
 * validation of InputText, and IsFormSubmitted marks the form state. It declares handlers for send
 * success and failure, consent status and user detail messages.
 */
using System.Windows.Input;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Messaging.Messages.UserFeedback;
using NorroNix.Enums;
using NorroNix.ViewModels.Base;

namespace NorroNix.ViewModels.Contracts;

public interface IFeedbackViewModel : IViewModel, IMessageHandler<FeedbackSentSuccessfullyMessage>, IMessageHandler<FailedToSendFeedbackMessage>, 
    IMessageHandler<FeedbackConsentsGivenStatusMessage>, IMessageHandler<UserDetailsChanged>
{
    bool IsCharactersExceeded { get; set; }
    bool IsInputEmpty { get; set; }
    /// <summary>
    /// Each consent flag is settable and also has its own setter command further down, so either
    /// path can change it.
    /// </summary>
    bool IsFeedbackContactConsentGiven { get; set; }
    bool IsProductResearchConsentGiven { get; set; }
    bool IsFormSubmitted { get; set; }
    ICommand BackCommand { get; }
    string InputText { get; set; }
    FeedbackStep CurrentStep { get; set; }
    ICommand SubmitCommand { get; }
    ICommand OpenLiveChatPageCommand { get; }
    ICommand VisitHelpCenterCommand { get; }
    ICommand LeaveCommentCommand { get; }
    ICommand SuggestImprovementCommand { get; }
    ICommand ReportProblemOrAskQuestionCommand { get; }
    ICommand SetFeedbackContactConsentGivenCommand { get; }
    ICommand SetProductResearchConsentGivenCommand { get; }
    ICommand SubmitAnotherFeedbackCommand { get; }
}
