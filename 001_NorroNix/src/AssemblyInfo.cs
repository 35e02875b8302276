using PropertyChanged;

[assembly: AddINotifyPropertyChangedInterface]
