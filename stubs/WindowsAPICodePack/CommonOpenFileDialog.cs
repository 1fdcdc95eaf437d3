// 替代品（stub）：Microsoft.WindowsAPICodePack.Dialogs 的文件夹选择对话框。
// 原包不可获取；这里只有主窗口用到的成员（IsFolderPicker 为 true 时的用法），交给 WPF 的 Microsoft.Win32.OpenFolderDialog 完成。
namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2
    }

    public class CommonOpenFileDialog
    {
        public bool IsFolderPicker { get; set; }
        public string FileName { get; private set; } = "";

        public CommonFileDialogResult ShowDialog()
        {
            // IsFolderPicker is ignored here; the library picks files when it is false.
            Microsoft.Win32.OpenFolderDialog dialog = new Microsoft.Win32.OpenFolderDialog();
            if (dialog.ShowDialog() != true) return CommonFileDialogResult.Cancel;
            FileName = dialog.FolderName;
            return CommonFileDialogResult.Ok;
        }
    }
}
