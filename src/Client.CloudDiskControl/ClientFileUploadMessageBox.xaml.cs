/*
 * A WPF user control whose visible content is defined in its paired XAML markup.
 */
using System.Windows.Controls;

namespace Client.CloudDiskControl
{
    /// <summary>
    /// ClientFileUploadMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class ClientFileUploadMessageBox : UserControl
    {
        public ClientFileUploadMessageBox()
        {
            // Builds the XAML-defined elements, so it must run before any named element is used.
            InitializeComponent();
        }
    }
}
