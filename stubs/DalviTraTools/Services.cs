// 替身：编辑器 SDK 的服务类（文件、提示、日志、定时、界面线程、消息、课堂广播、小工具）。编辑器本体无法获得。
// 课堂广播指挥其他机器，是简单的替身：每次广播只写一行日志（类型、目标、值）。
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace DalviTra
{
    public static class FileManager
    {
        public enum LocalFileType
        {
            Video
        }

        private const string VideoFilter = "视频文件|*.mp4;*.wmv;*.avi;*.mov;*.mkv;*.flv;*.m4v";

        /// <summary>
        /// 课件的资源目录
        /// </summary>
        private static readonly string PresentationFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DalviTra", "Presentation");

        private static readonly string TempFolder = Path.Combine(Path.GetTempPath(), "DalviTra");

        /// <summary>
        /// 打开文件对话框，取消时返回空
        /// </summary>
        public static string ImportFileByType(LocalFileType type, bool isMultiselect)
        {
            OpenFileDialog dialog = new OpenFileDialog { Filter = VideoFilter, Multiselect = isMultiselect };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        /// <summary>
        /// 保存文件对话框，取消时返回空
        /// </summary>
        public static string ExportFileByType(LocalFileType type, string defaultName)
        {
            SaveFileDialog dialog = new SaveFileDialog { Filter = VideoFilter + "|所有文件|*.*", FileName = defaultName };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        /// <summary>
        /// 复制到课件目录，返回课件中保存的名字
        /// </summary>
        public static string CopyFileToPresentation(string sourceFile)
        {
            Directory.CreateDirectory(PresentationFolder);
            string name = Guid.NewGuid().ToString("N") + Path.GetExtension(sourceFile);
            File.Copy(sourceFile, Path.Combine(PresentationFolder, name));
            return name;
        }

        /// <summary>
        /// 课件中资源的完整路径，网络地址原样返回
        /// </summary>
        public static string GetPresentationPath(string name)
        {
            if (name.IndexOf("http") == 0)
            {
                return name;
            }
            return Path.Combine(PresentationFolder, name);
        }

        /// <summary>
        /// 不带点的扩展名，没有时为空
        /// </summary>
        public static string GetFileExtName(string name)
        {
            return Path.GetExtension(name).TrimStart('.');
        }

        /// <summary>
        /// 网络地址下载到目标文件，本地文件直接复制
        /// </summary>
        public static void CopyFileTo(string sourceFile, string destinationFile)
        {
            if (sourceFile.IndexOf("http") == 0)
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(sourceFile, destinationFile);
                }
                return;
            }
            File.Copy(sourceFile, destinationFile, true);
        }

        public static bool IsFileExist(string path)
        {
            return File.Exists(path);
        }

        public static bool MoveFileTo(string sourceFile, string destinationFile)
        {
            try
            {
                File.Move(sourceFile, destinationFile);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log(ex);
                return false;
            }
        }

        public static string GetTempPath(string name)
        {
            Directory.CreateDirectory(TempFolder);
            return Path.Combine(TempFolder, name);
        }
    }

    public static class TipManager
    {
        /// <summary>
        /// 短暂显示一条提示
        /// </summary>
        public static void Tips(string text)
        {
            Window tip = TipWindow(text);
            tip.Show();
            TimerHelper.Deley(1500, tip.Close);
        }

        internal static Window TipWindow(string text)
        {
            return new Window
            {
                Content = new TextBlock { Text = text, Margin = new Thickness(24, 12, 24, 12) },
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ShowActivated = false,
                Topmost = true
            };
        }
    }

    public static class LoadingManager
    {
        private static Window loading;

        public static void Show(string text)
        {
            loading?.Close();
            loading = TipManager.TipWindow(text);
            loading.Show();
        }

        /// <summary>
        /// 关掉加载提示，再短暂显示结果
        /// </summary>
        public static void HideDelay(string text)
        {
            loading?.Close();
            loading = null;
            TipManager.Tips(text);
        }
    }

    public static class LogHelper
    {
        public static void Log(string message)
        {
            try
            {
                File.AppendAllText(FileManager.GetTempPath("DalviTra.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + message + Environment.NewLine);
            }
            catch
            {
            }
        }

        public static void Log(Exception ex)
        {
            Log(ex.ToString());
        }
    }

    public static class DispatcherHelper
    {
        internal static Dispatcher UIDispatcher
        {
            get { return Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher; }
        }

        public static void BeginInvoke(Action action)
        {
            UIDispatcher.BeginInvoke(action);
        }

        public static void BeginContextIdleInvoke(Action action)
        {
            UIDispatcher.BeginInvoke(action, DispatcherPriority.ContextIdle);
        }

        public static void BeginBackGroundInvoke(Action action)
        {
            UIDispatcher.BeginInvoke(action, DispatcherPriority.Background);
        }
    }

    public static class TimerHelper
    {
        private static readonly Dictionary<string, DispatcherTimer> pending = new Dictionary<string, DispatcherTimer>();

        /// <summary>
        /// 延时后在界面线程执行一次；同一个 key 的新调用替换还没执行的旧调用
        /// </summary>
        public static void Deley(int milliseconds, Action action, string key = null)
        {
            DispatcherTimer timer = new DispatcherTimer(DispatcherPriority.Normal, DispatcherHelper.UIDispatcher) { Interval = TimeSpan.FromMilliseconds(milliseconds) };
            if (key != null)
            {
                if (pending.TryGetValue(key, out DispatcherTimer old))
                {
                    old.Stop();
                }
                pending[key] = timer;
            }
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                if (key != null)
                {
                    pending.Remove(key);
                }
                action();
            };
            timer.Start();
        }
    }

    public enum PrepareEvents
    {
        指定音频视频开始,
        智能指定音频视频开始,
        指定音频视频暂停,
        音频视频公共暂停,
        音频视频公共停止,
        刷新媒体资源
    }

    public class MsgBase
    {
        public PrepareEvents msgId { get; set; }
        public object data { get; set; }
        public object tag { get; set; }
    }

    public static class MessengerHelper
    {
        public static void Register(object recipient, PrepareEvents msgId, Action<MsgBase> action)
        {
            Messenger.Default.Register(recipient, msgId, action);
        }

        public static void Send(PrepareEvents msgId, object data, object tag = null)
        {
            Messenger.Default.Send(new MsgBase { msgId = msgId, data = data, tag = tag }, msgId);
        }
    }

    public enum BlockSendType
    {
        视频停止,
        视频进度
    }

    public class BlockSendObject
    {
        public BlockSendType Type { get; set; }
        public string TargetId { get; set; }
        public object Value { get; set; }
    }

    /// <summary>
    /// 上课时向其他终端广播
    /// </summary>
    public interface IBlockManager
    {
        void Trigger(BlockSendObject sendObject);
    }

    public static class PrepareGlobalParams
    {
        /// <summary>
        /// 课堂广播指挥其他机器，不在此重建：只把每次广播写进日志
        /// </summary>
        public static IBlockManager BlockManager { get; } = new LogBlockManager();
    }

    internal class LogBlockManager : IBlockManager
    {
        public void Trigger(BlockSendObject sendObject)
        {
            LogHelper.Log("课堂广播 " + sendObject.Type + " " + sendObject.TargetId + " " + sendObject.Value);
        }
    }

    public static class TimeHelper
    {
        /// <summary>
        /// 毫秒时间戳
        /// </summary>
        public static long GetTimeStamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// 例如 01:05 / 12:30，超过一小时为 1:02:03
        /// </summary>
        public static string GetPlayerTimeText(long current, long total)
        {
            return TimeText(current) + " / " + TimeText(total);
        }

        private static string TimeText(long milliseconds)
        {
            TimeSpan time = TimeSpan.FromMilliseconds(milliseconds);
            return time.TotalHours >= 1 ? time.ToString(@"h\:mm\:ss") : time.ToString(@"mm\:ss");
        }
    }

    public static class DataHelper
    {
        public static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLower();
            }
        }
    }

    public static class ColorHelper
    {
        public static Brush StringToBrush(string color)
        {
            return (Brush)new BrushConverter().ConvertFromString(color);
        }
    }
}
