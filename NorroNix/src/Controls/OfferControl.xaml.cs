/*
 * A display control whose state is held entirely in dependency properties for a parent view to
 * bind. It holds an offer, its special deal, a discount brush, flags for discount, best offer and
 * selection, and a command with a SelectedOffer parameter. The class adds no behaviour of its own:
 * the constructor loads the XAML and each CLR property only forwards to GetValue or SetValue.
 */
using NorroNix.Domain.Enums;
using NorroNix.Domain.Dto;
using NorroNix.Dto;
using NorroNix.Enums;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using UserControl = System.Windows.Controls.UserControl;

namespace NorroNix.Controls
{
    /// <summary>
    /// Interaction logic for OfferControl.xaml.
    /// </summary>
    public partial class OfferControl : UserControl
    {
        public OfferControl() => InitializeComponent();

        #region Dependency Properties

        /// <summary>
        /// Typed as SelectedOffer, so the property system rejects a value of any other type.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
                    DependencyProperty.Register(
                        nameof(CommandParameter),
                        typeof(SelectedOffer),
                        typeof(OfferControl));

        /// <summary>
        /// No default is given, so Command stays null until a binding or a caller sets it.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
                    DependencyProperty.Register(
                        nameof(Command),
                        typeof(ICommand),
                        typeof(OfferControl));

        public static readonly DependencyProperty SpecialDealProperty =
                    DependencyProperty.Register(
                        nameof(SpecialDeal),
                        typeof(SpecialDeal),
                        typeof(OfferControl));

        /// <summary>
        /// Restricted to SolidColorBrush; the property's type check rejects gradient or image
        /// brushes.
        /// </summary>
        public static readonly DependencyProperty DiscountBrushProperty =
                    DependencyProperty.Register(
                        nameof(DiscountBrush),
                        typeof(SolidColorBrush),
                        typeof(OfferControl));

        public static readonly DependencyProperty IsDiscountAvailableProperty =
                    DependencyProperty.Register(
                        nameof(IsDiscountAvailable),
                        typeof(bool),
                        typeof(OfferControl),
                        new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty IsBestOfferProperty =
                    DependencyProperty.Register(
                        nameof(IsBestOffer),
                        typeof(bool),
                        typeof(OfferControl),
                        new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Registered without metadata, so the default is false, the default of bool.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
                    DependencyProperty.Register(
                        nameof(IsSelected),
                        typeof(bool),
                        typeof(OfferControl));

        public static readonly DependencyProperty OfferProperty =
                    DependencyProperty.Register(
                        nameof(Offer),
                        typeof(PremiumOfferDto),
                        typeof(OfferControl));

        #endregion Dependency Properties

        /// <summary>
        /// Bindings, styles and XAML set dependency properties directly and skip these wrappers.
        /// Logic added to a setter here would therefore not always run; a property-changed callback
        /// in metadata is the place for it.
        /// </summary>
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>
        /// Holds the value a parent can hand to Command. Nothing in this class passes it along or
        /// runs the command.
        /// </summary>
        public SelectedOffer CommandParameter
        {
            get => (SelectedOffer)GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public SpecialDeal SpecialDeal
        {
            get => (SpecialDeal)GetValue(SpecialDealProperty);
            set => SetValue(SpecialDealProperty, value);
        }

        public SolidColorBrush DiscountBrush
        {
            get => (SolidColorBrush)GetValue(DiscountBrushProperty);
            set => SetValue(DiscountBrushProperty, value);
        }

        public bool IsDiscountAvailable
        {
            get => (bool)GetValue(IsDiscountAvailableProperty);
            set => SetValue(IsDiscountAvailableProperty, value);
        }

        public bool IsBestOffer
        {
            get => (bool)GetValue(IsBestOfferProperty);
            set => SetValue(IsBestOfferProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// No change callback is registered, so replacing the offer only refreshes whatever reads
        /// it through bindings.
        /// </summary>
        public PremiumOfferDto Offer
        {
            get => (PremiumOfferDto)GetValue(OfferProperty);
            set => SetValue(OfferProperty, value);
        }
    }
}
