/*
 * Code-behind for a verification onboarding step that only declares bindable state: the email, a
 * countdown, a button-disabled flag and the go-back, verify-code and verify commands. Email and
 * CountdownTimer bind two-way by default, while the other properties flow one way unless a binding
 * sets Mode. Every wrapper forwards straight to GetValue and SetValue, the same store that
 * bindings use.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorroNix.Controls
{
  public partial class OnboardingVerifyStep
  {
    public OnboardingVerifyStep()
    {
      // Builds the visual tree from the XAML, and named elements are null until this returns.
      InitializeComponent();
    }

    public static readonly DependencyProperty EmailProperty = DependencyProperty.Register(
      "Email", typeof(string), typeof(OnboardingVerifyStep), new FrameworkPropertyMetadata(null){BindsTwoWayByDefault = true});
    
    public static readonly DependencyProperty CountdownTimerProperty = DependencyProperty.Register(
      "CountdownTimer", typeof(int), typeof(OnboardingVerifyStep), new FrameworkPropertyMetadata(null){BindsTwoWayByDefault = true});

    /// <summary>
    /// Command properties only store whatever ICommand the parent binds, and this class never
    /// invokes them itself.
    /// </summary>
    public static readonly DependencyProperty GoBackCommandProperty = DependencyProperty.Register(
      "GoBackCommand", typeof(ICommand), typeof(OnboardingVerifyStep), new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Registered as "IsButtonDisabled", the name bindings and the wrapper use; the field name
    /// plays no part in binding.
    /// </summary>
    public static readonly DependencyProperty IsButtonDisabledProperty = DependencyProperty.Register(
      "IsButtonDisabled", typeof(bool), typeof(OnboardingVerifyStep), new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty VerifyCodeCommandProperty = DependencyProperty.Register(
      "VerifyCodeCommand", typeof(ICommand), typeof(OnboardingVerifyStep), new FrameworkPropertyMetadata(null));

    /// <summary>
    /// VerifyCommand and VerifyCodeCommand are separate properties with independent values, so
    /// binding one leaves the other unset.
    /// </summary>
    public static readonly DependencyProperty VerifyCommandProperty = DependencyProperty.Register(
      "VerifyCommand", typeof(ICommand), typeof(OnboardingVerifyStep), new FrameworkPropertyMetadata(null));

    public int CountdownTimer
    {
      get => (int) GetValue(CountdownTimerProperty);
      set => SetValue(CountdownTimerProperty,value);
    }

    public string Email
    {
      get => (string) GetValue(EmailProperty);
      set => SetValue(EmailProperty,value);
    }
    
    public ICommand GoBackCommand
    {
      get => (ICommand) GetValue(GoBackCommandProperty);
      set => SetValue(GoBackCommandProperty,value);
    }

    /// <summary>
    /// Bindings go through IsButtonDisabledProperty directly, so this wrapper is used only by code
    /// that sets the flag explicitly.
    /// </summary>
    public bool IsButtonDisabled
    {
      get => (bool) GetValue(IsButtonDisabledProperty);
      set => SetValue(IsButtonDisabledProperty,value);
    }

    public ICommand VerifyCodeCommand
    {
      get => (ICommand) GetValue(VerifyCodeCommandProperty);
      set => SetValue(VerifyCodeCommandProperty,value);
    }

    public ICommand VerifyCommand
    {
      get => (ICommand) GetValue(VerifyCommandProperty);
      set => SetValue(VerifyCommandProperty,value);
    }
  }
}
