using System.Windows.Controls;

namespace NorroNix.Controls.CustomControls.SnowFlakes
{
    /// <summary>
    /// Interaction logic for Snowflake2.xaml
    /// </summary>
    public partial class Snowflake2 : UserControl
    {
        public Snowflake2()
        {
            // Loads Snowflake2.xaml; skipping this leaves the named UserControl field unassigned.
            InitializeComponent();
        }
    }
}
