/*
 * Code-behind for a log-in onboarding step that exposes dependency properties for the email, a
 * countdown, the button and consent flags and the log-in, discover and action-change commands,
 * plus one key handler that runs the log-in command when Enter is pressed. Email, CountdownTimer
 * and IsMarketingConsentGiven bind two-way by default, so edits made inside the control flow back
 * to the bound source without an explicit Mode. The key handler reads SendLinkButton, an element
 * created from the markup, so InitializeComponent must have run first.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorroNix.Controls
{
  public partial class OnboardingLogInStep
  {
    public OnboardingLogInStep()
    {
      // Creates the markup elements, including SendLinkButton, which the key handler below reads.
      InitializeComponent();
    }

    /// <summary>
    /// Registered as "ChangeCurrentActionCommand", so bindings must use that name even though the
    /// field is called ChangeCurrentActionProperty.
    /// </summary>
    public static readonly DependencyProperty ChangeCurrentActionProperty = DependencyProperty.Register(
        "ChangeCurrentActionCommand", typeof(ICommand), typeof(OnboardingLogInStep), new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty LogInCommandProperty = DependencyProperty.Register(
        "LogInCommand", typeof(ICommand), typeof(OnboardingLogInStep), new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty DiscoverTheAppCommandProperty = DependencyProperty.Register(
      "DiscoverTheAppCommand", typeof(ICommand), typeof(OnboardingLogInStep), new FrameworkPropertyMetadata(null));
    
    public static readonly DependencyProperty EmailProperty = DependencyProperty.Register(
      "Email", typeof(string), typeof(OnboardingLogInStep), new FrameworkPropertyMetadata(null){BindsTwoWayByDefault = true});
    
    public static readonly DependencyProperty CountdownTimerProperty = DependencyProperty.Register(
      "CountdownTimer", typeof(int), typeof(OnboardingLogInStep), new FrameworkPropertyMetadata(null){BindsTwoWayByDefault = true});
    
    public static readonly DependencyProperty IsLogInOperationProperty = DependencyProperty.Register(
      "IsLogInOperation", typeof(bool), typeof(OnboardingLogInStep), new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty IsButtonDisabledProperty = DependencyProperty.Register(
      "IsButtonDisabled", typeof(bool), typeof(OnboardingLogInStep), new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Two-way by default, so a change to the consent flag made inside the control reaches the
    /// bound source.
    /// </summary>
    public static readonly DependencyProperty IsMarketingConsentGivenProperty = DependencyProperty.Register(
      "IsMarketingConsentGiven", typeof(bool), typeof(OnboardingLogInStep), new FrameworkPropertyMetadata(null){BindsTwoWayByDefault = true});

    public ICommand ChangeCurrentActionCommand
    {
      get => (ICommand) GetValue(ChangeCurrentActionProperty);
      set => SetValue(ChangeCurrentActionProperty,value);
    }

    public ICommand LogInCommand
    {
      get => (ICommand) GetValue(LogInCommandProperty);
      set => SetValue(LogInCommandProperty,value);
    }
    
    public ICommand DiscoverTheAppCommand
    {
      get => (ICommand) GetValue(DiscoverTheAppCommandProperty);
      set => SetValue(DiscoverTheAppCommandProperty,value);
    }

    public string Email
    {
      get => (string) GetValue(EmailProperty);
      set => SetValue(EmailProperty,value);
    }
    
    public int CountdownTimer
    {
      get => (int) GetValue(CountdownTimerProperty);
      set => SetValue(CountdownTimerProperty,value);
    }
    
    public bool IsLogInOperation
    {
      get => (bool) GetValue(IsLogInOperationProperty);
      set => SetValue(IsLogInOperationProperty,value);
    }
    
    public bool IsButtonDisabled
    {
      get => (bool) GetValue(IsButtonDisabledProperty);
      set => SetValue(IsButtonDisabledProperty,value);
    }
    
    public bool IsMarketingConsentGiven
    {
      get => (bool) GetValue(IsMarketingConsentGivenProperty);
      set => SetValue(IsMarketingConsentGivenProperty,value);
    }
    
    /// <summary>
    /// Acts only on Enter, and runs LogInCommand only when the command reports it can run with a
    /// null parameter and SendLinkButton is enabled. This keeps the keyboard path from starting a
    /// log-in while the visible button is disabled.
    /// </summary>
    private void EmailInput_OnKeyDown(object sender, KeyEventArgs e)
    {
      // The Enter test comes first, so ordinary typing never reaches CanExecute. The null argument
      // matches the one later passed to Execute.
      if (e.Key == Key.Enter && LogInCommand.CanExecute(null) && SendLinkButton.IsEnabled)
      {
        LogInCommand.Execute(null);
      }
    }
  }
}
