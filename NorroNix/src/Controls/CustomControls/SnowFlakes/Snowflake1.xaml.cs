using System.Windows.Controls;

namespace NorroNix.Controls.CustomControls.SnowFlakes
{
    /// <summary>
    /// Interaction logic for Snowflake1.xaml
    /// </summary>
    public partial class Snowflake1 : UserControl
    {
        public Snowflake1()
        {
            // Loads Snowflake1.xaml; skipping this leaves the named UserControl field unassigned.
            InitializeComponent();
        }
    }
}
