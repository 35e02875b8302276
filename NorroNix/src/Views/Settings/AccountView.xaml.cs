/*
 * Code-behind whose constructor only loads the view's compiled XAML markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using NorroNix.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace NorroNix.Views.Settings;

public partial class AccountView
{
    public AccountView()
    {
        InitializeComponent();
    }
}
