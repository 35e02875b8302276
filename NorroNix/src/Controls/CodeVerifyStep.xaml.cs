/*
 * Exposes a code-entry step as a WPF control whose state and actions all come from its host
 * through dependency properties: the email shown, the code text, a busy flag, and back, resend and
 * verify commands. The control's markup reads these values. No logic runs here beyond loading that
 * markup in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorroNix.Controls;

public partial class CodeVerifyStep
{
    /// <summary>
    /// Each property is registered with no metadata, so it defaults to null (false for the bool),
    /// and a binding to it is one-way unless the binding itself asks for two-way.
    /// </summary>
    public static readonly DependencyProperty BackCommandProperty =
        DependencyProperty.Register(nameof(BackCommand), typeof(ICommand), typeof(CodeVerifyStep));

    public static readonly DependencyProperty EmailProperty =
        DependencyProperty.Register(nameof(Email), typeof(string), typeof(CodeVerifyStep));

    public static readonly DependencyProperty IsCodeVerifyOperationProperty =
        DependencyProperty.Register(nameof(IsCodeVerifyOperation), typeof(bool), typeof(CodeVerifyStep));

    public static readonly DependencyProperty ResendCodeCommandProperty =
        DependencyProperty.Register(nameof(ResendCodeCommand), typeof(ICommand), typeof(CodeVerifyStep));

    public static readonly DependencyProperty VerificationCodeProperty =
        DependencyProperty.Register(nameof(VerificationCode), typeof(string), typeof(CodeVerifyStep));

    public static readonly DependencyProperty VerifyCodeCommandProperty =
        DependencyProperty.Register(nameof(VerifyCodeCommand), typeof(ICommand), typeof(CodeVerifyStep));

    public CodeVerifyStep()
    {
        InitializeComponent();
    }

    /// <summary>
    /// XAML and bindings call SetValue directly and skip these wrappers, so code added to a setter
    /// would not run for bound values.
    /// </summary>
    public ICommand BackCommand
    {
        get => (ICommand)GetValue(BackCommandProperty);
        set => SetValue(BackCommandProperty, value);
    }

    public string Email
    {
        get => (string)GetValue(EmailProperty);
        set => SetValue(EmailProperty, value);
    }

    public bool IsCodeVerifyOperation
    {
        // The cast is safe on an unset value because a bool registered without metadata defaults
        // to false.
        get => (bool)GetValue(IsCodeVerifyOperationProperty);
        set => SetValue(IsCodeVerifyOperationProperty, value);
    }

    public ICommand ResendCodeCommand
    {
        get => (ICommand)GetValue(ResendCodeCommandProperty);
        set => SetValue(ResendCodeCommandProperty, value);
    }

    public string VerificationCode
    {
        get => (string)GetValue(VerificationCodeProperty);
        set => SetValue(VerificationCodeProperty, value);
    }

    public ICommand VerifyCodeCommand
    {
        get => (ICommand)GetValue(VerifyCodeCommandProperty);
        set => SetValue(VerifyCodeCommandProperty, value);
    }
}
