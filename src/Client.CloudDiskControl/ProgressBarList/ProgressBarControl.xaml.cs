/*
 * Shows one upload row. Its own ProgressBarLogic data is bound to the grid, and a 100 ms
 * DispatcherTimer, started on Loaded, animates barUpload until the status label or the bar value
 * marks success or failure. A right-click menu offers re-upload and cancel. Callers drive the row
 * through SetStatus and SetPersent, and ReSet puts it back into the uploading state and restarts
 * the timer. Re-upload goes out through the static reUploadEvent, which all rows share, once the
 * shared ProgressBarLogic instance confirms the file name is in its list. Cancel is passed to
 * ClientFileUploadMessageBoxViewModel.ConcelUploadFile.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Forms;
using Client.Infrastructure;
using Client.CloudDiskControl.Log;

namespace Client.CloudDiskControl.ProgressBarList
{
    public partial class ProgressBarControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Each tick calls BarUploadCircleRun. The timer is stopped once an end state is reached
        /// and is started again only on Loaded or by ReSet.
        /// </summary>
        System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
        //引用一次性的数据源
        public ProgressBarLogic progressBarData = new ProgressBarLogic();
        /// <summary>
        /// A fresh menu is built on every right-click, so handlers never pile up on one menu
        /// instance.
        /// </summary>
        private ContextMenuStrip contextMenu = new System.Windows.Forms.ContextMenuStrip();
        public ProgressBarControl()
        {
            InitializeComponent();
            // Each row binds to its own ProgressBarLogic rather than the shared instance from
            // GetInstance, so status, percent and name are kept per row.
            this.gridBar.DataContext = progressBarData;
            Loaded += ProgressBarControl_Loaded;
            this.MouseDown += ProgressBarControl_MouseDown;
        }

        private void ProgressBarControl_Loaded(object sender, RoutedEventArgs e)
        {
            //加载的时候赋值label的tooltip
            labelFileName.ToolTip = labelFileName.Content;
            timer.Interval = TimeSpan.FromMilliseconds(100);    //设置间隔时间
            timer.Tick += timer_Tick;
            timer.Start();
        }
        public void SetStatus(string statusText, string upLoadFileName)
        {
            progressBarData.StrStatus = statusText;
            progressBarData.StrFileName = upLoadFileName;
        }

        /// <summary>
        /// Setting 100 or 0 also switches StrStatus to the success or failed text, through the
        /// DoublePersent setter.
        /// </summary>
        public void SetPersent(double valuePersent)
        {
            progressBarData.DoublePersent = valuePersent;
        }
        //委托定时器做圆环运转
        void timer_Tick(object sender, EventArgs e)
        {
            BarUploadCircleRun();
        }
        //圆环运转
        public void BarUploadCircleRun()
        {
            //失败则圆环为0，label文字颜色为红色
            if (labelStatus.Content.ToString() == ProgressBarLogic.strStatusUploadFailed)
            {
                barUpload.Value = 0;
                labelStatus.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                timer.Stop();
            }
            else if (labelStatus.Content.ToString() == ProgressBarLogic.strStatusUploadSuccess)
            {
                barUpload.Value = 100;
                labelStatus.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Green);
                timer.Stop();
            }
            else if (barUpload.Value == 0)
            {
                labelStatus.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                timer.Stop();
            }
            else if (barUpload.Value == 100)
            {
                labelStatus.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Green);
                timer.Stop();
            }
            else if (barUpload.Value > 95)
            {
                barUpload.Value = 1;
            }
            else
            {
                barUpload.Value += 5;
            }

        }

        /// <summary>
        /// Carries the text shown in labelFileName, which is the bare file name and not the full
        /// path.
        /// </summary>
        public delegate void ReUploadFileCommand(string theFileName);
        /// <summary>
        /// Static, so a single subscription receives re-upload requests from every row.
        /// </summary>
        public static event ReUploadFileCommand reUploadEvent;

        private void ProgressBarControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the right button opens the menu; other buttons do nothing here.
            if (e.RightButton == MouseButtonState.Pressed)
            {
                contextMenu = new System.Windows.Forms.ContextMenuStrip();
                //创建右键上传菜单选项。
                System.Windows.Forms.ToolStripMenuItem item = new System.Windows.Forms.ToolStripMenuItem();
                item.Text = "重新上传";
                item.Click += new EventHandler(item_Click);
                contextMenu.Items.Add(item);

                //创建右键取消上传菜单选项。
                System.Windows.Forms.ToolStripMenuItem itemConcel = new System.Windows.Forms.ToolStripMenuItem();
                itemConcel.Text = "取消上传";
                itemConcel.Click += new EventHandler(itemConcel_Click);
                contextMenu.Items.Add(itemConcel);
                int index = 0;
                itemConcel.Enabled = true;
                //判断文件名是否带支持类型。
                foreach (TypeSizeMapping typeSizeMapping in ClientFileUploadMessageBoxViewModel.SupportedFileTypeAndSize)
                {
                    if (index == 13)
                    { break; }
                    if (progressBarData.StrFileName.Contains(typeSizeMapping.Type))
                    { break; }
                    index++;
                }
                // Re-upload is offered only when the bar is at 0. Cancel is turned off at 0 and at
                // 100, the two values that BarUploadCircleRun treats as finished.
                item.Enabled = false;

                if (barUpload.Value == 0)
                {
                    item.Enabled = true;
                    itemConcel.Enabled = false;
                }
                else if (barUpload.Value == 100)
                {
                    itemConcel.Enabled = false;
                }

                //设置菜单弹出位置。(菜单初始点为List)
                contextMenu.Show((int)this.PointToScreen(Mouse.GetPosition(e.Source as FrameworkElement)).X, (int)this.PointToScreen(Mouse.GetPosition(e.Source as FrameworkElement)).Y);
            }
        }
        private async void itemConcel_Click(object sender, System.EventArgs e)
        {
            try
            {
                ClientFileUploadMessageBoxViewModel.ConcelUploadFile(this.labelFileName.Content.ToString());
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the row keeps its current state.
                LogCls.WriteLog(LogCls.LogPath, "<ProgressBarControl.itemConcel_Click>__________" + ex.Message);
            }
        }

        private void item_Click(object sender, EventArgs e)
        {
            // Full paths in the shared list are compared by file name with the label text. The
            // event fires at most once, for the first match.
            foreach (string list in ProgressBarLogic.GetInstance().fileNameList)
            {
                if (System.IO.Path.GetFileName(list) == labelFileName.Content.ToString())
                {
                    reUploadEvent(labelFileName.Content.ToString());
                    break;
                }
            }
        }

        /// <summary>
        /// Percent 1 is used rather than 0, because the DoublePersent setter would turn 0 into the
        /// failed status. The blue text replaces the red or green left by an end state.
        /// </summary>
        public void ReSet(string upLoadFileName)
        {
            this.SetStatus(ProgressBarLogic.strStatusUploading, upLoadFileName);
            this.SetPersent(1);
            timer.Start();
            labelStatus.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Blue);
        }

    }
}
