// 替身：MahApps.Metro 的 MetroWindow（该库在此无法获取），只有本库调用的成员，用普通 WPF 实现。
using System.Windows;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// Metro 风格窗体的替身：一个普通的 Window
    /// </summary>
    public class MetroWindow : Window
    {
        /// <summary>
        /// 是否显示最大化/还原按钮
        /// </summary>
        public bool ShowMaxRestoreButton
        {
            get { return ResizeMode != ResizeMode.CanMinimize; }
            // Sets ResizeMode here, unlike MahApps.
            set { ResizeMode = value ? ResizeMode.CanResize : ResizeMode.CanMinimize; }
        }
    }
}
