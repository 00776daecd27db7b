// 替身：Windows 外壳（Shell32 的文件详细信息，WindowsAPICodePack 的缩略图）。这里不读外壳：
// 详细信息为空（时长由播放器读出），缩略图为 1024x1024 空图，调用方据此改用播放器截取首帧。
namespace Shell32
{
    public class ShellClass
    {
        /// <summary>
        /// Directory ignored; Shell32 returns that directory's folder.
        /// </summary>
        public Folder NameSpace(object directory)
        {
            return new Folder();
        }
    }

    public class Folder
    {
        public FolderItem ParseName(string name)
        {
            return new FolderItem();
        }

        public string GetDetailsOf(object item, int column)
        {
            return string.Empty;
        }
    }

    public class FolderItem
    {
    }
}

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellFile : System.IDisposable
    {
        /// <summary>
        /// Path ignored; WindowsAPICodePack opens the file at that path.
        /// </summary>
        public static ShellFile FromFilePath(string path)
        {
            return new ShellFile();
        }

        public ShellThumbnail Thumbnail { get; } = new ShellThumbnail();

        /// <summary>
        /// 替身不持有外壳对象，没有要释放的
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class ShellThumbnail
    {
        public System.Drawing.Bitmap ExtraLargeBitmap
        {
            get { return new System.Drawing.Bitmap(1024, 1024); }
        }
    }
}
