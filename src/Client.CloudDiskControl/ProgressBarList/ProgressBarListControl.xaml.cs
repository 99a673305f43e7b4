/*
 * Hosts the list of upload rows by binding grid1 to the shared ProgressBarLogic, whose
 * UploadFilesList holds the row controls.
 */
using System.Windows;
using System.Windows.Controls;

namespace Client.CloudDiskControl.ProgressBarList
{
    /// <summary>
    /// Interaction logic for ProgressBarListConrol.xaml
    /// </summary>
    public partial class ProgressBarListConrol : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Read once when the control is created; later additions or removals do not update it.
        /// </summary>
        public int listCount = ProgressBarLogic.GetInstance().UploadFilesList.Count;
        public ProgressBarListConrol()
        {
            InitializeComponent();
            grid1.DataContext = ProgressBarLogic.GetInstance();
        }
    }
}
