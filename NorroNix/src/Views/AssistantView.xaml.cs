/*
 * Constructs the assistant view by loading its markup through InitializeComponent.
 */
namespace NorroNix.Views;

public partial class AssistantView
{
    public AssistantView()
    {
        InitializeComponent();
    }
}
