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
            this.Loaded += new RoutedEventHandler(UserControl1_Loaded);
            this.Closing += new CancelEventHandler(UserControl1_Closing);
        }

        private void UserControl1_Closing(object sender, CancelEventArgs e)
        {
            ProgressBarLogic.GetInstance().ClearProgressBarList();
            ProgressBarLogic.isWindowShowing = false;
        }

        private void UserControl1_Loaded(object sender, RoutedEventArgs e)
        {
            this.Title = "上传列表(请最多选择10个文件)";
            this.ShowMaxRestoreButton = false;
            ProgressBarListConrol progressBarListConrol = new ProgressBarListConrol();
            grid1.Children.Add(progressBarListConrol);
        }
    }
}
