/*
 * Message carrying one ViewModelEnum value, which is set at construction and still settable.
 */
using NorroNix.Domain.Enums;

namespace NorroNix.Domain.Messaging.Messages;

public class ViewModelMessage : IMessage
{
    public ViewModelMessage(ViewModelEnum viewModel)
    {
        ViewModel = viewModel;
    }

    public ViewModelEnum ViewModel { get; set; }
}
