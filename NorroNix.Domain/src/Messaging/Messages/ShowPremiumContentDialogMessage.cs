using NorroNix.Domain.Enums;

namespace NorroNix.Domain.Messaging.Messages;

/// <summary>
/// Mutable message describing a dialog through its title, description, URL, image and analytics
/// event string, all set via an initializer.
/// </summary>
public class ShowPremiumContentDialogMessage : IMessage
{
    public string AnalyticsEvent { get; set; }

    public string Description { get; set; }

    public string Title { get; set; }

    public string Url { get; set; }

    public PremiumDialogImage DialogImage { get; set; }
}
