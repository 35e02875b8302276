/*
 * Follows the same pattern as the code-entry step: a WPF control that takes the email, the code
 * text, and back, resend and verify commands from its host through dependency properties, and
 * holds no logic of its own. It has no busy flag, and its resend command is named ResendCommand,
 * so host bindings must use that name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorroNix.Controls;

public partial class VerifyStep
{
    public static readonly DependencyProperty BackCommandProperty =
        DependencyProperty.Register(nameof(BackCommand), typeof(ICommand), typeof(VerifyStep));

    /// <summary>
    /// With no metadata this defaults to null and binds one-way by default, so a value set inside
    /// the control reaches the host only if the host's binding is two-way.
    /// </summary>
    public static readonly DependencyProperty VerificationCodeProperty =
        DependencyProperty.Register(nameof(VerificationCode), typeof(string), typeof(VerifyStep));

    public static readonly DependencyProperty EmailProperty =
        DependencyProperty.Register(nameof(Email), typeof(string), typeof(VerifyStep));

    public static readonly DependencyProperty ResendCommandProperty =
        DependencyProperty.Register(nameof(ResendCommand), typeof(ICommand), typeof(VerifyStep));

    public static readonly DependencyProperty VerifyCodeCommandProperty =
        DependencyProperty.Register(nameof(VerifyCodeCommand), typeof(ICommand), typeof(VerifyStep));

    public VerifyStep()
    {
        InitializeComponent();
    }

    public ICommand BackCommand
    {
        get => (ICommand)GetValue(BackCommandProperty);
        set => SetValue(BackCommandProperty, value);
    }

    public string VerificationCode
    {
        get => (string)GetValue(VerificationCodeProperty);
        set => SetValue(VerificationCodeProperty, value);
    }

    public string Email
    {
        get => (string)GetValue(EmailProperty);
        set => SetValue(EmailProperty, value);
    }

    public ICommand ResendCommand
    {
        get => (ICommand)GetValue(ResendCommandProperty);
        set => SetValue(ResendCommandProperty, value);
    }

    public ICommand VerifyCodeCommand
    {
        get => (ICommand)GetValue(VerifyCodeCommandProperty);
        set => SetValue(VerifyCodeCommandProperty, value);
    }
}
