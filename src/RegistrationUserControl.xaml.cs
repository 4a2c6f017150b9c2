using System.Windows.Controls;

namespace Boxball
{
    public partial class RegistrationUserControl : UserControl
    {
        /// <summary>
        /// The name the player typed; the page sends it with a saved result.
        /// </summary>
        public string UserName
        {
            get
            {
                return UserNameTextBox.Text;
            }
        }

        public string Country
        {
            get
            {
                return CountryTextBox.Text;
            }
        }

        public RegistrationUserControl()
        {
            // Required to initialize variables
            InitializeComponent();
        }
    }
}
