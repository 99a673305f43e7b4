/*
 * Shows a list of upload progress bars in a Metro window and resets the shared ProgressBarLogic
 * state when the window closes.
 */
using System.ComponentModel;
using System.Windows;
using MahApps.Metro.Controls;

namespace Client.CloudDiskControl.ProgressBarList
{
    /// <summary>
    /// BarListForm.xaml 的交互逻辑
    /// </summary>
    public partial class BarListForm : MetroWindow
    {
        public BarListForm()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(BarListForm_Loaded);
            this.Closing += new CancelEventHandler(BarListForm_Closing);
        }

        private void BarListForm_Closing(object sender, CancelEventArgs e)
        {
            // Clears the list and resets the static showing flag, so the next window starts empty
            // and can be opened again.
            ProgressBarLogic.GetInstance().ClearProgressBarList();
            ProgressBarLogic.isWindowShowing = false;
        }

        private void BarListForm_Loaded(object sender, RoutedEventArgs e)
        {
            this.Title = "上传列表(请最多选择10个文件)";
            this.ShowMaxRestoreButton = false;
            // Added on Loaded, when grid1 is available.
            ProgressBarListConrol progressBarListConrol = new ProgressBarListConrol();
            grid1.Children.Add(progressBarListConrol);
        }
    }
}
