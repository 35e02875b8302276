/*
 * Backs a two-button message dialog whose view binds the title, message, button labels and a
 * "don't show again" box. Three commands turn a click into DialogResult. InvertedButtons swaps
 * which button yields true, while closing always yields false. All three paths then call
 * RememberUserChoice, which sends a command on the message bus when the box is ticked and a choice
 * type is set. Each settable property raises a change notification only when its value actually
 * changes.
 */
using System.Windows.Input;
using NorroNix.ViewModels.Base;
using NorroNix.ViewModels.Contracts;
using GalaSoft.MvvmLight.Command;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Enums;

namespace NorroNix.ViewModels
{
    public class MessageDialogViewModel : ViewModelBase, IMessageDialogViewModel
    {
        private readonly IMessageBus _messageBus;
        private ChoiceToRememberType _choiceToRememberType;
        private bool? _dialogResult;
        private bool _dontShowThisMessageAgainChecked;
        private bool _invertedButtons;
        private string _message;
        private string _primaryButtonContent;
        private string _secondaryButtonContent;
        private string _title;


        public MessageDialogViewModel(IMessageBus messageBus)
        {
            _messageBus = messageBus;

            //Defaults
            InvertedButtons = false;

            // These are created once here and their properties are get-only, so the view binds to
            // fixed instances that need no change notifications.
            CloseDialogCommand = new RelayCommand(Close);
            SecondaryButtonCommand = new RelayCommand(SecondaryAction);
            PrimaryButtonCommand = new RelayCommand(PrimaryAction);
        }

        public ChoiceToRememberType ChoiceToRememberType
        {
            get => _choiceToRememberType;
            set
            {
                // Equal values return early, so assigning the same type again raises no
                // PropertyChanged. The other setters below use the same guard.
                if (_choiceToRememberType == value)
                {
                    return;
                }

                _choiceToRememberType = value;

                RaisePropertyChanged(nameof(ChoiceToRememberType));
            }
        }

        public ICommand CloseDialogCommand { get; }

        public bool? DialogResult
        {
            get => _dialogResult;
            // Only the three button actions assign the result. Repeating an identical result, such
            // as closing twice (false then false), raises no second notification.
            private set
            {
                if (_dialogResult == value)
                {
                    return;
                }

                _dialogResult = value;

                RaisePropertyChanged(nameof(DialogResult));
            }
        }

        public bool DontShowThisMessageAgainChecked
        {
            get => _dontShowThisMessageAgainChecked;
            set
            {
                if (_dontShowThisMessageAgainChecked == value)
                {
                    return;
                }

                _dontShowThisMessageAgainChecked = value;

                RaisePropertyChanged(nameof(DontShowThisMessageAgainChecked));
            }
        }

        /// <summary>
        /// When false, the primary button gives true and the secondary gives false. When true, the
        /// mapping swaps, so primary gives false and secondary gives true. Close ignores it.
        /// </summary>
        public bool InvertedButtons
        {
            get => _invertedButtons;
            set
            {
                if (_invertedButtons == value)
                {
                    return;
                }

                _invertedButtons = value;

                RaisePropertyChanged(nameof(InvertedButtons));
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                if (_message == value)
                {
                    return;
                }

                _message = value;

                RaisePropertyChanged(nameof(Message));
            }
        }

        public ICommand PrimaryButtonCommand { get; }

        public string PrimaryButtonContent
        {
            get => _primaryButtonContent;
            set
            {
                if (_primaryButtonContent == value)
                {
                    return;
                }

                _primaryButtonContent = value;

                RaisePropertyChanged(nameof(PrimaryButtonContent));
            }
        }

        public ICommand SecondaryButtonCommand { get; }

        public string SecondaryButtonContent
        {
            get => _secondaryButtonContent;
            set
            {
                if (_secondaryButtonContent == value)
                {
                    return;
                }

                _secondaryButtonContent = value;

                RaisePropertyChanged(nameof(SecondaryButtonContent));
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                if (_title == value)
                {
                    return;
                }

                _title = value;

                RaisePropertyChanged(nameof(Title));
            }
        }

        private void Close()
        {
            // Closing ignores InvertedButtons and always yields false, but it still stores the
            // remembered choice just as the buttons do.
            DialogResult = false;

            RememberUserChoice();
        }

        private void PrimaryAction()
        {
            DialogResult = !InvertedButtons;

            RememberUserChoice();
        }

        private void RememberUserChoice()
        {
            // The choice is stored only when the box is ticked and a type other than Unknown was set.
            // The command carries just the type, not DialogResult, so close, primary and secondary
            // all store the same thing.
            if (DontShowThisMessageAgainChecked && ChoiceToRememberType != ChoiceToRememberType.Unknown)
                _messageBus.HandleAsync(new RememberDialogShownUserChoiceCommand(ChoiceToRememberType));
        }

        private void SecondaryAction()
        {
            // This mirrors PrimaryAction: with InvertedButtons false it yields false, and with
            // true it yields true, so the two buttons always give opposite results.
            DialogResult = InvertedButtons;

            RememberUserChoice();
        }
    }
}
