// Stand-in for the MvvmDialogs library (not served): opens the view named after a dialog view
// model as a modal window over its owner's window.
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace MvvmDialogs;

public interface IModalDialogViewModel : INotifyPropertyChanged
{
    bool? DialogResult { get; }
}

public interface IDialogService
{
    bool? ShowDialog(INotifyPropertyChanged ownerViewModel, IModalDialogViewModel viewModel);
}

/// <summary>A window shown by a dialog service.</summary>
public interface IWindow
{
    object DataContext { get; set; }

    bool? DialogResult { get; set; }

    ContentControl Owner { get; set; }

    void Show();

    bool? ShowDialog();
}

public class DialogService : IDialogService
{
    /// <summary>
    /// Opens …Views.X.Foo from the view model's assembly for …ViewModels.X.FooViewModel and closes
    /// it when the view model raises DialogResult.
    /// </summary>
    public bool? ShowDialog(INotifyPropertyChanged ownerViewModel, IModalDialogViewModel viewModel)
    {
        var type = viewModel.GetType();
        var viewName = type.FullName!.Replace(".ViewModels.", ".Views.");
        if (viewName.EndsWith("ViewModel"))
        {
            viewName = viewName[..^"ViewModel".Length];
        }

        var window = (Window)Activator.CreateInstance(type.Assembly.GetType(viewName, true)!)!;
        window.DataContext = viewModel;
        window.Owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == ownerViewModel)
            ?? DialogServiceViews.Views.Where(v => v.DataContext == ownerViewModel).Select(Window.GetWindow).FirstOrDefault(w => w is not null);

        void Close(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IModalDialogViewModel.DialogResult))
            {
                window.DialogResult = viewModel.DialogResult;
            }
        }

        viewModel.PropertyChanged += Close;
        try
        {
            return window.ShowDialog();
        }
        finally
        {
            viewModel.PropertyChanged -= Close;
        }
    }
}

/// <summary>
/// Registers a view so that a dialog whose owner is the view's DataContext gets the view's window
/// as owner.
/// </summary>
public static class DialogServiceViews
{
    internal static readonly List<FrameworkElement> Views = new();

    public static readonly DependencyProperty IsRegisteredProperty = DependencyProperty.RegisterAttached(
        "IsRegistered", typeof(bool), typeof(DialogServiceViews), new PropertyMetadata(false, (d, e) =>
        {
            if (d is FrameworkElement view)
            {
                if ((bool)e.NewValue)
                {
                    Views.Add(view);
                }
                else
                {
                    Views.Remove(view);
                }
            }
        }));

    public static bool GetIsRegistered(DependencyObject target) => (bool)target.GetValue(IsRegisteredProperty);

    public static void SetIsRegistered(DependencyObject target, bool value) => target.SetValue(IsRegisteredProperty, value);
}
