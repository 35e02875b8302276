using System.Windows.Input;

namespace NorroNix.Dto;

/// <summary>
/// One tracker row of the shield screen; DateTime is already formatted for display.
/// </summary>
public class TrackerItemDto
{
    public int Count { get; set; }

    public string DateTime { get; set; }

    public string DomainName { get; set; }

    public bool IsBlocked { get; set; }

    public ICommand OpenTrackersDialogCommand { get; set; }
}
