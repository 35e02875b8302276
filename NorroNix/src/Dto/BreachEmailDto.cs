/*
 * Holds a breach count, an email address and a command for one entry, and raises PropertyChanged
 * only when a setter receives a value that differs from the stored one, so bound views refresh
 * without redundant notifications.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace NorroNix.Dto;

public class BreachEmailDto : INotifyPropertyChanged
{
    private int _breachesCount;

    public int BreachesCount
    {
        get => _breachesCount;
        
        set
        {
            if (value == _breachesCount)
            {
                return;
            }

            _breachesCount = value;
            OnPropertyChanged();
        }
    }

    private string _email;

    public string Email
    {
        get => _email;
        
        set
        {
            // Ordinal comparison is case-sensitive, so changing only the letter case of the
            // address still counts as a change and notifies.
            if (string.Equals(_email, value, StringComparison.Ordinal))
            {
                return;
            }
            
            _email = value;
            OnPropertyChanged();
        }
    }

    private ICommand _openBreachesCommand;

    public ICommand OpenBreachesCommand
    {
        get => _openBreachesCommand;
        
        set
        {
            // A null value replacing a null command counts as no change.
            if (Equals(_openBreachesCommand, value))
            {
                return;
            }

            _openBreachesCommand = value;
            OnPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName supplies the calling setter's name, so each setter notifies under its own
    /// property name without passing it.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
