/*
 * Backs a code-verification onboarding control with bindable dependency properties, so a parent
 * view or view model can supply the email, the entered code, a validity flag, a countdown, a
 * button-disabled flag and the back, resend and verify commands. Each CLR wrapper forwards
 * straight to GetValue and SetValue, so bindings, styles and code all read and write one value
 * store. Only CountdownTimer binds two-way by default, so a binding to it without an explicit Mode
 * also pushes changes made on the control back to its source.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorroNix.Controls
{
  public partial class OnboardingCodeVerifyStep
  {
    public OnboardingCodeVerifyStep()
    {
      // Builds the control's visual tree from its XAML, and must run before any element named in
      // the markup is used.
      InitializeComponent();
    }

    /// <summary>
    /// Bindings find each property by the string name given to Register, so renaming only the field
    /// or the wrapper does not change what XAML binds to.
    /// </summary>
    public static readonly DependencyProperty BackCommandProperty = DependencyProperty.Register(
        "BackCommand", typeof(ICommand), typeof(OnboardingCodeVerifyStep), new FrameworkPropertyMetadata(null));

    public ICommand BackCommand
    {
      get => (ICommand )GetValue(BackCommandProperty);
      set => SetValue(BackCommandProperty, value);
    }

    public static readonly DependencyProperty EmailProperty = DependencyProperty.Register(
      "Email", typeof(string), typeof(OnboardingCodeVerifyStep), new FrameworkPropertyMetadata(null));   
    
    public static readonly DependencyProperty ResendCodeCommandProperty = DependencyProperty.Register(
      "ResendCodeCommand", typeof(ICommand), typeof(OnboardingCodeVerifyStep), new FrameworkPropertyMetadata(null));   
    
    /// <summary>
    /// VerificationCode is not two-way by default, so a binding that must carry user-entered text
    /// back to its source has to set Mode=TwoWay itself.
    /// </summary>
    public static readonly DependencyProperty VerificationCodeProperty = DependencyProperty.Register(
      "VerificationCode", typeof(string), typeof(OnboardingCodeVerifyStep), new FrameworkPropertyMetadata(null));   
    
    public static readonly DependencyProperty IsVerificationCodeValidProperty = DependencyProperty.Register(
      "IsVerificationCodeValid", typeof(bool), typeof(OnboardingCodeVerifyStep), new FrameworkPropertyMetadata(null));   

    public static readonly DependencyProperty VerifyCodeCommandProperty = DependencyProperty.Register(
      "VerifyCodeCommand", typeof(ICommand), typeof(OnboardingCodeVerifyStep), new FrameworkPropertyMetadata(null));

    /// <summary>
    /// XAML bindings call GetValue and SetValue directly and bypass these wrappers, so any logic
    /// added to a getter or setter would not run for bound updates.
    /// </summary>
    public bool IsVerificationCodeValid
    {
      get => (bool)GetValue(IsVerificationCodeValidProperty);
      set => SetValue(IsVerificationCodeValidProperty, value);
    }
    
    public string Email
    {
      get => (string)GetValue(EmailProperty);
      set => SetValue(EmailProperty, value);
    }

    public ICommand ResendCodeCommand
    {
      get => (ICommand) GetValue(ResendCodeCommandProperty);
      set => SetValue(ResendCodeCommandProperty, value);
    }

    public static readonly DependencyProperty IsButtonDisabledProperty = DependencyProperty.Register(
      "IsButtonDisabled", typeof(bool), typeof(OnboardingCodeVerifyStep), new FrameworkPropertyMetadata(null));   
    
    /// <summary>
    /// With BindsTwoWayByDefault, a plain binding to CountdownTimer writes changes back to the
    /// source: a value set on the control updates the bound property as well.
    /// </summary>
    public static readonly DependencyProperty CountdownTimerProperty = DependencyProperty.Register(
      "CountdownTimer", typeof(int), typeof(OnboardingCodeVerifyStep), new FrameworkPropertyMetadata(null){BindsTwoWayByDefault = true});
    
    public bool IsButtonDisabled
    {
      get => (bool)GetValue(IsButtonDisabledProperty);
      set => SetValue(IsButtonDisabledProperty, value);
    }

    public int CountdownTimer
    {
      get => (int) GetValue(CountdownTimerProperty);
      set => SetValue(CountdownTimerProperty, value);
    }

    public string VerificationCode
    {
      get => (string)GetValue(VerificationCodeProperty);
      set => SetValue(VerificationCodeProperty, value);
    }

    public ICommand VerifyCodeCommand
    {
      get => (ICommand) GetValue(VerifyCodeCommandProperty);
      set => SetValue(VerifyCodeCommandProperty, value);
    }
  }
}
