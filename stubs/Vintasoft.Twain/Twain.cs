// Stand-in for the VintaSoft TWAIN library and a scanner, which cannot be had here. The device
// manager lists one virtual scanner whose document feeder is the folder that the environment
// variable CYMEMEX_SCANNER_FEEDER names: Acquire takes every image file there, in name order, as
// the scanned pages and writes each as a TIFF in the device's pixel type and resolution. Only the
// members that ScanStation calls are here. Registration accepts its arguments and checks nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Vintasoft.Imaging;
using Vintasoft.Twain.TwainStructs;

namespace Vintasoft.Twain
{
    public static class TwainGlobalSettings
    {
        public static void Register(string user, string email, string key)
        {
        }
    }

    public enum DeviceManagerState { Closed, Open }
    public enum DeviceState { Closed, Open }
    public enum TransferMode { Native, File }
    public enum PixelType { BW, Gray, RGB }
    public enum TwainImageFileFormat { Tiff, Bmp, Jfif }
    public enum TwainImageCompression { None, Group4, Lzw, Jpeg }
    public enum DeviceCapabilityId { IXferMech, IAutoDiscardBlankPages }

    public class TwainDeviceException : Exception
    {
        public TwainDeviceException(string message) : base(message)
        {
        }
    }

    public class TwainValueContainerBase
    {
        public TwainValueContainerType ContainerType { get; protected set; }
    }

    public class TwainArrayValueContainer : TwainValueContainerBase
    {
        public Array Values { get; protected set; }
        public Array EnumValues { get; protected set; }

        public TwainArrayValueContainer(Array values)
        {
            ContainerType = TwainValueContainerType.Array;
            Values = values;
            EnumValues = values;
        }
    }

    public class TwainEnumValueContainer : TwainArrayValueContainer
    {
        public TwainEnumValueContainer(Array values) : base(values)
        {
            ContainerType = TwainValueContainerType.Enum;
        }
    }

    public class DeviceCapability
    {
        private readonly Func<TwainValueContainerBase> getter;
        private readonly Action<object> setter;

        internal DeviceCapability(Func<TwainValueContainerBase> get, Action<object> set)
        {
            getter = get;
            setter = set;
        }

        public TwainValueContainerBase GetValue()
        {
            return getter();
        }

        public void SetValue(object value)
        {
            setter(value);
        }
    }

    public class DeviceCapabilities
    {
        private readonly Device device;

        internal DeviceCapabilities(Device owner)
        {
            device = owner;
        }

        public DeviceCapability Find(DeviceCapabilityId id)
        {
            if (id == DeviceCapabilityId.IXferMech)
            {
                return new DeviceCapability(() => new TwainEnumValueContainer(new[] { TransferMode.Native, TransferMode.File }),
                    v => device.TransferMode = (TransferMode)v);
            }
            return new DeviceCapability(() => new TwainEnumValueContainer(new[] { device.DiscardBlankPages }),
                v => device.DiscardBlankPages = Convert.ToBoolean(v));
        }
    }

    public class DeviceInfo
    {
        public string ProductName { get; internal set; }
    }

    public class DocumentFeeder
    {
        public bool DuplexEnabled { get; set; }
    }

    public class ImageAcquiringEventArgs : EventArgs
    {
        public TwainImageFileFormat FileFormat { get; internal set; }
        public string Filename { get; set; }
    }

    public class ImageAcquiredEventArgs : EventArgs
    {
        public string Filename { get; internal set; }
    }

    public class ScanFailedEventArgs : EventArgs
    {
    }

    public class Device
    {
        public const string FeederVariable = "CYMEMEX_SCANNER_FEEDER";

        public Device()
        {
            Info = new DeviceInfo { ProductName = "Cymemex Virtual Scanner" };
            Capabilities = new DeviceCapabilities(this);
            DocumentFeeder = new DocumentFeeder();
            PixelType = PixelType.BW;
            ImageCompression = TwainImageCompression.Group4;
            Resolution = 200;
        }

        public DeviceInfo Info { get; private set; }
        public DeviceState State { get; private set; }
        public DeviceCapabilities Capabilities { get; private set; }
        public DocumentFeeder DocumentFeeder { get; private set; }
        public TransferMode TransferMode { get; set; }
        public bool ShowUI { get; set; }
        public bool DisableAfterAcquire { get; set; }
        public bool ShowIndicators { get; set; }
        public TwainImageFileFormat FileFormat { get; set; }
        public TwainImageCompression ImageCompression { get; set; }
        public PixelType PixelType { get; set; }
        internal float Resolution { get; set; }
        internal bool DiscardBlankPages { get; set; }

        public event EventHandler<ImageAcquiringEventArgs> ImageAcquiring;
        public event EventHandler<ImageAcquiredEventArgs> ImageAcquired;
        public event EventHandler ScanCompleted;
        public event EventHandler ScanCanceled;
        public event EventHandler<ScanFailedEventArgs> ScanFailed;
        public event EventHandler UserInterfaceClosed;
        public event EventHandler ScanFinished;

        public void Open()
        {
            State = DeviceState.Open;
        }

        public void Close()
        {
            State = DeviceState.Closed;
        }

        public void SetResolution(float x, float y)
        {
            Resolution = x;
        }

        /// <summary>
        /// The settings as plain "name=value" lines.
        /// </summary>
        public void SaveSettings(Stream stream)
        {
            StreamWriter writer = new StreamWriter(stream);
            writer.WriteLine("PixelType=" + PixelType);
            writer.WriteLine("ImageCompression=" + ImageCompression);
            writer.WriteLine("Resolution=" + Resolution.ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteLine("DuplexEnabled=" + DocumentFeeder.DuplexEnabled);
            writer.WriteLine("DiscardBlankPages=" + DiscardBlankPages);
            writer.Flush();
        }

        public void LoadSettings(Stream stream)
        {
            Dictionary<string, string> values = new StreamReader(stream).ReadToEnd()
                .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(l => l.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1]);
            PixelType = (PixelType)Enum.Parse(typeof(PixelType), values["PixelType"]);
            ImageCompression = (TwainImageCompression)Enum.Parse(typeof(TwainImageCompression), values["ImageCompression"]);
            Resolution = float.Parse(values["Resolution"], System.Globalization.CultureInfo.InvariantCulture);
            DocumentFeeder.DuplexEnabled = bool.Parse(values["DuplexEnabled"]);
            DiscardBlankPages = bool.Parse(values["DiscardBlankPages"]);
        }

        /// <summary>
        /// No dialog is shown: ScanFinished follows as if it were closed with OK.
        /// </summary>
        public void ShowSetupDialog()
        {
            Later(() => ScanFinished?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Returns at once; the pages follow on the calling thread, as a driver's do.
        /// </summary>
        public void Acquire()
        {
            if (State != DeviceState.Open)
            {
                throw new TwainDeviceException("The device is not open.");
            }
            string feeder = Environment.GetEnvironmentVariable(FeederVariable);
            if (string.IsNullOrEmpty(feeder) || !Directory.Exists(feeder))
            {
                throw new TwainDeviceException("The document feeder is empty: set " + FeederVariable + " to a folder of page images.");
            }
            string[] pages = Directory.GetFiles(feeder)
                .Where(f => new[] { ".tif", ".tiff", ".png", ".jpg", ".jpeg", ".bmp" }.Contains(Path.GetExtension(f).ToLower()))
                .OrderBy(f => f, StringComparer.Ordinal).ToArray();
            Later(() => Scan(pages));
        }

        private void Scan(string[] pages)
        {
            foreach (string page in pages)
            {
                Bitmap bmp;
                using (FileStream fs = File.OpenRead(page))
                using (Image img = Image.FromStream(fs))
                {
                    bmp = TiffCodec.ToRgb(img);
                }
                bmp.SetResolution(Resolution, Resolution);
                if (DiscardBlankPages && TiffCodec.IsBlank(bmp))
                {
                    bmp.Dispose();
                    continue;
                }
                ImageAcquiringEventArgs acquiring = new ImageAcquiringEventArgs { FileFormat = TwainImageFileFormat.Tiff };
                ImageAcquiring?.Invoke(this, acquiring);
                TiffCodec.Write(acquiring.Filename, new List<Bitmap> { bmp },
                    PixelType == PixelType.BW ? Vintasoft.Imaging.PixelFormat.Indexed1
                        : PixelType == PixelType.Gray ? Vintasoft.Imaging.PixelFormat.Gray8 : Vintasoft.Imaging.PixelFormat.Bgr24,
                    ImageCompression == TwainImageCompression.Jpeg ? BitMiracle.LibTiff.Classic.Compression.JPEG
                        : ImageCompression == TwainImageCompression.Lzw ? BitMiracle.LibTiff.Classic.Compression.LZW
                        : BitMiracle.LibTiff.Classic.Compression.NONE, 75);
                bmp.Dispose();
                ImageAcquired?.Invoke(this, new ImageAcquiredEventArgs { Filename = acquiring.Filename });
                // The feeder's pace: a page takes a moment to pass the scanner.
                Thread.Sleep(300);
            }
            ScanCompleted?.Invoke(this, EventArgs.Empty);
            ScanFinished?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs the action on the calling thread once the current call has returned.
        /// </summary>
        private static void Later(Action action)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            if (context != null)
            {
                context.Post(_ => action(), null);
            }
            else
            {
                action();
            }
        }
    }

    public class DeviceCollection : List<Device>
    {
        public Device Find(string productName)
        {
            return this.FirstOrDefault(d => d.Info.ProductName == productName);
        }
    }

    public class DeviceManager : IDisposable
    {
        public DeviceManager()
        {
            Devices = new DeviceCollection();
        }

        public bool IsTwain2Compatible { get; set; }

        public bool IsTwainAvailable
        {
            get { return true; }
        }

        public DeviceManagerState State { get; private set; }

        public DeviceCollection Devices { get; private set; }

        public void Open()
        {
            Devices.Clear();
            Devices.Add(new Device());
            State = DeviceManagerState.Open;
        }

        public void Close()
        {
            State = DeviceManagerState.Closed;
        }

        public void Dispose()
        {
            Close();
        }
    }
}

namespace Vintasoft.Twain.TwainStructs
{
    public enum TwainValueContainerType { OneValue, Range, Array, Enum }
}
