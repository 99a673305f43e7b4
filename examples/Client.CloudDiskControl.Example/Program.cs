/*
 * Starts a WPF application whose MetroWindow holds three buttons. They open the library's
 * upload-file, upload-attachment and rename dialogs through MetroMessageBoxService and write each
 * outcome to a text block under them. The locator provider is set before any dialog can ask
 * ServiceLocator for its view model. The window is given to the service as parent before the
 * message loop starts.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Client.Infrastructure;
using CommonServiceLocator;
using MahApps.Metro.Controls;

namespace Client.CloudDiskControl.Example
{
    /// <summary>
    /// 宿主程序的示例：设置服务定位器，显示 MetroWindow 主窗体，从中调用上传对话框与重命名对话框
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application application = new Application();
            // ServiceLocator.Current calls this provider on every access, so each access builds a
            // new locator, with new host services, for the current user name.
            ServiceLocator.SetLocatorProvider(() => new HostServiceLocator(Environment.UserName));

            // 10 * 1024 * 1024 is 10485760, the 10 MB named in the text below.
            List<TypeSizeMapping> requirement = new List<TypeSizeMapping>
            {
                new TypeSizeMapping { Type = ".pdf", Size = 10 * 1024 * 1024 },
                new TypeSizeMapping { Type = ".mp4", Size = 100 * 1024 * 1024 }
            };
            const string requirementText = "PDF 不大于 10 MB，MP4 不大于 100 MB";

            StackPanel panel = new StackPanel { Margin = new Thickness(16) };
            TextBlock result = new TextBlock { TextWrapping = TextWrapping.Wrap };
            MetroWindow window = new MetroWindow { Title = "云盘上传示例", Width = 480, Height = 320, Content = panel };
            MetroMessageBoxService messageBoxService = new MetroMessageBoxService();
            messageBoxService.SetParentWindow(window);

            AddButton(panel, "上传文件", () => messageBoxService.ShowUploadFileMessageBox(requirement, requirementText,
                file => result.Text = "已发布：" + file.FileName + "，" + file.FileLength + " 字节，" + file.FilePath));
            // A null attachment is shown as a failed upload, and no parent dialog is given.
            AddButton(panel, "上传附件", () => messageBoxService.ShowUploadAttachmentMessageBox(requirement, requirementText,
                attachment => result.Text = attachment == null ? "附件上传失败" : "附件 Id：" + attachment.Id, null));
            AddButton(panel, "重命名", async () =>
            {
                string name = await messageBoxService.ShowRenameInputMessageBoxAsync("请输入新名称：", "课件");
                await messageBoxService.ShowHint(name == null ? "已取消" : "新名称：" + name);
            });
            panel.Children.Add(result);

            // Run shows the window and blocks until it closes.
            application.Run(window);
        }

        private static void AddButton(Panel panel, string text, Action click)
        {
            Button button = new Button { Content = text, Margin = new Thickness(0, 0, 0, 8) };
            button.Click += (sender, e) => click();
            panel.Children.Add(button);
        }
    }
}
