// 替身：编辑器 SDK 的图片、着色器、全屏窗口与控件。编辑器本体无法获得。
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace DalviTra
{
    public class ImageCache
    {
        public BitmapImage bitmapImage { get; set; }
    }

    public static class ImageCacheHelper
    {
        /// <summary>
        /// 在课件目录或临时目录中读取该名字的图片，没有时为空；decodeWidth 为0时按原大小
        /// </summary>
        public static ImageCache GetImageCache(string name, int decodeWidth)
        {
            foreach (string path in new[] { FileManager.GetPresentationPath(name), FileManager.GetTempPath(name) })
            {
                if (File.Exists(path))
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    image.DecodePixelWidth = decodeWidth;
                    image.UriSource = new Uri(path);
                    image.EndInit();
                    image.Freeze();
                    return new ImageCache { bitmapImage = image };
                }
            }
            return null;
        }
    }

    public static class ImageCompressHelper
    {
        /// <summary>
        /// 长边超过 maxSize 时等比缩小，原图随之释放
        /// </summary>
        public static System.Drawing.Bitmap CompressBitmapSize(System.Drawing.Bitmap bitmap, int maxSize)
        {
            double scale = (double)maxSize / Math.Max(bitmap.Width, bitmap.Height);
            if (scale >= 1)
            {
                return bitmap;
            }
            System.Drawing.Bitmap result = new System.Drawing.Bitmap(bitmap, (int)(bitmap.Width * scale), (int)(bitmap.Height * scale));
            bitmap.Dispose();
            return result;
        }
    }

    public static class ImageConvertHelper
    {
        /// <summary>
        /// 把画面画到位图上
        /// </summary>
        public static System.Drawing.Bitmap ImageSourceToBitmap(ImageSource source)
        {
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(Render(source)));
            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(stream))
                {
                    return new System.Drawing.Bitmap(bitmap);
                }
            }
        }

        /// <summary>
        /// 画面当前的静止图
        /// </summary>
        internal static RenderTargetBitmap Render(ImageSource source)
        {
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                context.DrawImage(source, new Rect(0, 0, source.Width, source.Height));
            }
            RenderTargetBitmap target = new RenderTargetBitmap((int)source.Width, (int)source.Height, 96, 96, PixelFormats.Pbgra32);
            target.Render(visual);
            return target;
        }
    }

    /// <summary>
    /// 折叠视频时的透明着色器是编译好的美术资源，不在此重建：给出空效果
    /// </summary>
    public static class ShaderFactory
    {
        public static Effect ColorTransparent
        {
            get { return null; }
        }

        public static Effect ColorTransparentHorizontal
        {
            get { return null; }
        }
    }

    /// <summary>
    /// 全屏窗口，按 Esc 关闭
    /// </summary>
    public class FullScreenWindow : Window
    {
        private static FullScreenWindow instance;

        public static FullScreenWindow GetInstance()
        {
            return instance ?? (instance = new FullScreenWindow());
        }

        private FullScreenWindow()
        {
            WindowStyle = WindowStyle.None;
            WindowState = WindowState.Maximized;
            Topmost = true;
            Background = Brushes.Black;
            KeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    Close();
                }
            };
        }

        /// <summary>
        /// 全屏显示 view，关闭后回调
        /// </summary>
        public void ShowView(UIElement view, Action<UIElement> onClosed)
        {
            Content = view;
            Closed += (s, e) =>
            {
                instance = null;
                onClosed(view);
            };
            Show();
        }
    }

    public class ButtonWithIcon : Button
    {
    }

    public class ToggleWithIcon : ToggleButton
    {
    }
}
