/*
 * Drives a TWAIN scanner from a small form in one of three modes, chosen before the form is shown:
 * scanning a job into a folder, recording new driver settings as a profile file, or editing an
 * existing profile. beallitas must run first, and the Shown handler then starts the work for the
 * chosen mode. A scan opens a fresh device manager and applies the profile and the job's
 * resolution, pixel type, compression, duplex and blank-page choices. It names each image from a
 * counter file in the target folder and opens a background recogniser window on that folder. The
 * profile paths and form closing release the device through szepenzar, which detaches the device
 * events and releases the manager.
 */
using System;
using System.Windows.Forms;
using Vintasoft.Twain;
using Vintasoft.Twain.TwainStructs;
using System.IO;

namespace AlnoLio
{
  public class ImageScanPro : System.Windows.Forms.Form
  {
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Profile name returned by profilnevelett. It is empty when the new-profile dialog is
    /// cancelled, the chosen name after a saved one, and the existing name in modify mode.
    /// </summary>
    private String _rets;
        /// <summary>
        /// Mode read by mgjelenik: 0 scans, 1 records a new profile, 2 edits the named one.
        /// szepenzar closes the device manager only in mode 0.
        /// </summary>
        private int _uzemmod;

    private DeviceManager _deviceManager;

    private Device _currentDevice;

    private string _directoryForImages;

    private int _maxfeladat;
    private int _transmod;
    /// <summary>
    /// Starts at -1 for ordinary profiles. beallitas sets it to 1 when the profile name contains ●;
    /// then AcquireImage skips the profile file and shows the driver UI, and profilmod refuses to
    /// edit.
    /// </summary>
    private int _egzotikum;

    private Job _aktjob;
    private String _scanprofilnev;
    private String _scanprofilpath;
    private string _scanprofilminden;
    private string _szkneve;

    /// <summary>
    /// Passed unchanged to the ReaderBackground window, together with the folder and _maxfeladat.
    /// </summary>
    private string _bceloke;
    private string _testbceloke;

    /// <summary>
    /// Stores the run's parameters and must be called before the form is shown, since mgjelenik and
    /// every mode read these fields. The profile file is the path, a backslash, the name and .ocf,
    /// so path dir with name A gives dir\A.ocf.
    /// </summary>
    public void beallitas(string szkennerneve, String profilpath, String profilneve,Job aktualisjob, string aktivmappa
        ,int uzm,int maxfel,string elobc,string tesztelobc,int transi)
    {
     _directoryForImages=aktivmappa;
     _scanprofilnev=profilneve;
     _scanprofilpath=profilpath;
     _scanprofilminden=_scanprofilpath+"\\"+_scanprofilnev+".ocf";
            _aktjob =aktualisjob;
            _szkneve=szkennerneve;

            _uzemmod=uzm;
            _maxfeladat=maxfel;
            _egzotikum= -1;

            _bceloke = elobc;
            _testbceloke = tesztelobc;
            _transmod=transi;

            if (profilneve.Contains("●")) _egzotikum = 1;
    }

        public string profilnevelett()
        {
            return _rets;
        }

       /// <summary>
       /// Lists every TWAIN device's product name in device order on a cleared combo, so a combo
       /// index equals the device index. The entry matching the last used scanner is selected (the
       /// last one if several match, none if no name matches). The combo stays empty when no
       /// manager or device is available, and the manager is released afterwards.
       /// </summary>
       public void fillscanners(System.Windows.Forms.ComboBox cbszkennerek2, String lastusedscanner2)
    {
        cbszkennerek2.Items.Clear();
        if (OpenDeviceManager())
        {
            // Fill scanners list.
            for (int i = 0; i < _deviceManager.Devices.Count; i++)
            {
                DeviceInfo deviceInfo = _deviceManager.Devices[i].Info;
                cbszkennerek2.Items.Add(deviceInfo.ProductName);
                if (_deviceManager.Devices[i].Info.ProductName==lastusedscanner2)
                {
                      cbszkennerek2.SelectedIndex = i;
                }
            }
        }
            szepenzar();
        }

       /// <summary>
       /// Runs after the setup dialog of a new profile closes. It reopens the device if it is
       /// closed, asks for a name in ImageScannerProfileName rooted at the profile folder, and
       /// writes the driver's current settings to that name's .ocf, replacing any file there. It
       /// then releases the device and closes the form.
       /// </summary>
       private void mentoNEW()
        {
          _rets="";
            if (_currentDevice.State == DeviceState.Closed)
                _currentDevice.Open();
            if (_currentDevice.State == DeviceState.Open)
            {
                 ImageScannerProfileName nevablak = new ImageScannerProfileName();
                 nevablak.pth = _scanprofilpath + "\\";
                if (nevablak.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    _rets=nevablak.ProfilNeve;
                    // The dialog has refused a name whose profile exists in this folder.
                    using (FileStream stream = new FileStream(_scanprofilpath+"\\"+_rets+".ocf", FileMode.Create, FileAccess.Write))
                    {
                            _currentDevice.SaveSettings(stream);
                        }
                    }
                else System.Windows.Forms.MessageBox.Show("Nothing saved.");
                nevablak.Dispose();
            }
            szepenzar();
            this.Close();
        }

    /// <summary>
    /// Detaches itself first, so the save runs once per setup dialog, and closes the device before
    /// mentoNEW reopens it.
    /// </summary>
    private void device_SetupNewFinished(object sender, EventArgs e)
    {
        Device device = (Device)sender;
        device.ScanFinished -= device_SetupNewFinished;
        if (device.State != DeviceState.Closed)
            device.Close();
        mentoNEW();
    }

        /// <summary>
        /// Starts mode 1 by opening the named scanner and showing its own setup dialog; saving
        /// happens later, when the device raises ScanFinished. If no manager or device is
        /// available, nothing is shown and the form stays open.
        /// </summary>
        public void profiluj()
        {
           _rets = "";
           if (OpenDeviceManager())
            {
                _currentDevice = _deviceManager.Devices.Find(_szkneve);
                _currentDevice.Open();
                _currentDevice.ScanFinished += device_SetupNewFinished;
                _currentDevice.ShowSetupDialog(); // Show scanner's user interface.
            }
        }


       /// <summary>
       /// Writes the driver settings over the profile file given to beallitas (FileMode.Create
       /// truncates it), then releases the device and closes the form; no name is asked for.
       /// </summary>
       private void mentoMODIFY()
        {
            if (_currentDevice.State == DeviceState.Closed)
                _currentDevice.Open();
            if (_currentDevice.State == DeviceState.Open)
            {
                using (FileStream stream = new FileStream(_scanprofilminden, FileMode.Create, FileAccess.Write))
                {
                    _currentDevice.SaveSettings(stream);
                }
            }
            szepenzar();
            this.Close();
        }

    private void device_SetupModifyFinished(object sender, EventArgs e)
    {
        Device device = (Device)sender;
        device.ScanFinished -= device_SetupModifyFinished;
        if (device.State != DeviceState.Closed)
            device.Close();
        mentoMODIFY();
    }

        /// <summary>
        /// Starts mode 2. Profiles flagged by ● are refused before any device is touched, and the
        /// form closes.
        /// </summary>
        public void profilmod()
        {
            _rets = "";

            if (_egzotikum != -1)
            {
                System.Windows.Forms.MessageBox.Show("The job type based profile cannot be modified!");
                Close();
                return;
            }

            if (OpenDeviceManager())
            {
             _currentDevice = _deviceManager.Devices.Find(_szkneve);
             _currentDevice.Open();
             // Loads the stored settings into the driver so the setup dialog starts from them; a
             // missing or unreadable file is ignored, and the dialog opens with the driver's own
             // state. _rets is set before the load, so the name is reported even then.
             try
            {
             _rets=_scanprofilnev;
            using (FileStream stream = new FileStream(_scanprofilminden, FileMode.Open, FileAccess.Read))
            {

                _currentDevice.LoadSettings(stream);
            }
                    }
                    catch(Exception)
                    {  }

                    _currentDevice.ScanFinished += device_SetupModifyFinished;
                    _currentDevice.ShowSetupDialog();
        }
        }

        public ImageScanPro()
        {
            InitializeComponent();
        }

/// <summary>
/// Builds a new manager on every call, trying TWAIN 2 compatibility first and then the older mode.
/// It returns false with a message when neither is available, and false silently when the manager
/// opens but lists no device. Every caller reads Devices only after true.
/// </summary>
private bool OpenDeviceManager()
    {
        _deviceManager = new DeviceManager();
        _deviceManager.IsTwain2Compatible = true;

        if (!_deviceManager.IsTwainAvailable)
        {
            _deviceManager.IsTwain2Compatible = false;
            if (!_deviceManager.IsTwainAvailable)
            {
                    System.Windows.Forms.MessageBox.Show("TWAIN device manager unavailable!");
                return false;
            }
        }

        // Open device manager.
        _deviceManager.Open();

        // If TWAIN drivers are not found
        if (_deviceManager.Devices.Count==0)
        {
            return false;
        }
        return true;
    }

     /// <summary>
     /// Checks each of the capability's values, using the enumerated form when the container
     /// provides it, and returns true if any entry's text is File; the loop does not stop at the
     /// first match. Both branches take their count from Values.
     /// </summary>
     bool subIsFileTransferSupported(TwainArrayValueContainer deviceCapabilityValue)
    {
            bool isFileTransferSupported=false;
            if (deviceCapabilityValue.EnumValues != null)
            {
                for (int i = 0; i < deviceCapabilityValue.Values.Length; i++)
                {
                    if (deviceCapabilityValue.EnumValues.GetValue(i).ToString() == "File")
                    {
                        isFileTransferSupported = true;
                    }
                }
            }
            else
            {
                for (int i = 0; i < deviceCapabilityValue.Values.Length; i++)
                {
                    if (deviceCapabilityValue.Values.GetValue(i).ToString() == "File")
                    {
                        isFileTransferSupported = true;
                    }
                }
            }
            return isFileTransferSupported;
     }

     /// <summary>
     /// Reads the scanner's image transfer mechanism capability; Array and Enum containers are
     /// checked for File. A missing capability, a null value or any other container type yields
     /// false, and AcquireImage then uses Native transfer.
     /// </summary>
     private bool IsFileTransferSupported()
    {
        bool isFileTransferSupported = false;
        DeviceCapability deviceCapability =_currentDevice.Capabilities.Find(DeviceCapabilityId.IXferMech);
        if (deviceCapability != null)
        {
            TwainValueContainerBase deviceCapabilityValue=null;
            deviceCapabilityValue = deviceCapability.GetValue();

            if (deviceCapabilityValue != null)
            {
                TwainValueContainerType valueType = deviceCapabilityValue.ContainerType;
                switch (valueType)
                {
                    case TwainValueContainerType.Array:
                        {
                            TwainArrayValueContainer deviceCapabilityArrayValue =
                                (TwainArrayValueContainer)deviceCapabilityValue;
                            isFileTransferSupported = subIsFileTransferSupported(deviceCapabilityArrayValue);

                            break;
                        }
                    case TwainValueContainerType.Enum:
                        {
                            TwainEnumValueContainer deviceCapabilityEnumValue =
                                (TwainEnumValueContainer)deviceCapabilityValue;
                            isFileTransferSupported = subIsFileTransferSupported(deviceCapabilityEnumValue);
                            break;
                        }
                }
            }
        }
        return isFileTransferSupported;
    }


    /// <summary>
    /// Runs a mode 0 scan, first detaching the events of any earlier device before _currentDevice
    /// is replaced. Each setting sits in its own try, so a driver that rejects one shows a message
    /// and the rest are still applied. A TwainDeviceException from an unguarded step such as Open
    /// or Acquire closes the device and ends the attempt.
    /// </summary>
    private void AcquireImage(bool showUI)
    {
        if (OpenDeviceManager())
        {
            if (_currentDevice != null)
                UnsubscribeFromDeviceEvents();
            Device devid =_deviceManager.Devices.Find(_szkneve);
            _currentDevice = devid;
            try
            {
                _currentDevice.TransferMode = TransferMode.File;
                    _currentDevice.ShowUI = showUI;
                // With the driver UI shown the device stays enabled after acquiring; without it,
                // the device is disabled once the images are in.
                _currentDevice.DisableAfterAcquire = !showUI;
                _currentDevice.Open();
                // Chosen again now that the device is open and its transfer capability can be
                // read: File is kept when supported, otherwise Native is used.
                if (IsFileTransferSupported())
                    _currentDevice.TransferMode = TransferMode.File;
                else
                    _currentDevice.TransferMode = TransferMode.Native;
                if (_egzotikum == -1)
                {
                    // A profile file that is missing or unreadable is reported like one the
                    // driver refuses, and the scan goes on with the job's settings.
                    try
                    {
                        using (FileStream stream = new FileStream(_scanprofilminden, FileMode.Open, FileAccess.Read))
                        {
                            _currentDevice.LoadSettings(stream);
                        }
                    }
                    catch(Exception)
                    {
                        System.Windows.Forms.MessageBox.Show("Couldn't load scanner driver special settings.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
                else
                    _currentDevice.ShowUI = true;
                // Set scanning parameters.
                    try
                    {
                    _currentDevice.FileFormat = TwainImageFileFormat.Tiff;
                    }
                    catch(Exception)
                    { System.Windows.Forms.MessageBox.Show("The selected scanner driver doesn't support TIFF format.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand); }

                    try
                    { _currentDevice.SetResolution(_aktjob.resolution, _aktjob.resolution); }
                    catch(Exception)
                    {   System.Windows.Forms.MessageBox.Show("Couldn't set scanner resolution.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);  }

                    // The job's pixel type picks a pair, each time compression before pixel type:
                    // BW gets Group4, GRAY gets LZW, RGB gets JPEG. Any other pixel type leaves
                    // both as the driver or profile set them.
                    if (_aktjob.pixeltype == Job.PixelTypeEnum.BW)
                    {
                        try
                        {
                        _currentDevice.ImageCompression = TwainImageCompression.Group4;
                        }
                    catch(Exception)
                    {System.Windows.Forms.MessageBox.Show("Couldn't set scanner driver to Group4 compression.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);}

                    try
                        {
                        _currentDevice.PixelType = PixelType.BW;
                        }
                    catch(Exception)
                    { System.Windows.Forms.MessageBox.Show("Couldn't set scanner driver pixeltype to BLACK AND WHITE.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);  }
                    }
                   if (_aktjob.pixeltype == Job.PixelTypeEnum.GRAY)
                    {
                        try
                        { _currentDevice.ImageCompression = TwainImageCompression.Lzw;  }
                    catch(Exception)
                    { System.Windows.Forms.MessageBox.Show("Couldn't set scanner driver to LZW compression.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);}

                    try
                        { _currentDevice.PixelType = PixelType.Gray;  }
                    catch(Exception)
                    { System.Windows.Forms.MessageBox.Show("Couldn't set scanner driver pixeltype to GRAY.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);  }
                    }

                    if (_aktjob.pixeltype == Job.PixelTypeEnum.RGB)
                    {
                    try
                    { _currentDevice.ImageCompression = TwainImageCompression.Jpeg;  }
                    catch (Exception e1)
                    { System.Windows.Forms.MessageBox.Show("JPEG exception in the scanner driver: "+e1.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand); }

                    try
                    { _currentDevice.PixelType = PixelType.RGB;  }
                    catch(Exception)
                    {  System.Windows.Forms.MessageBox.Show("Couldn't set scanner driver pixeltype to RGB.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);  }



                    }

                    try
                    { _currentDevice.DocumentFeeder.DuplexEnabled = _aktjob.duplex; }
                    catch(Exception)
                    {  System.Windows.Forms.MessageBox.Show("Scanner driver doesn't interpret the Duplex command.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);  }

                    try
                    { _currentDevice.ShowIndicators =false; }
                    catch (Exception)
                    {  System.Windows.Forms.MessageBox.Show("Scanner driver doesn't interpret the Show Indicator command.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand); }

                // The blank-page capability is optional. A driver without it (null) is skipped
                // silently; only a failing lookup or SetValue shows a message.
                DeviceCapability dc=null;
                try
                {
                dc = devid.Capabilities.Find(DeviceCapabilityId.IAutoDiscardBlankPages);
                }
                catch(Exception)
                {
                    dc =null;
                System.Windows.Forms.MessageBox.Show("Scanner driver doesn't give information about it's remove blank pages capability.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }
                if (dc != null)
                try
                { 
                    dc.SetValue(_aktjob.deleteblankpages);
                }
                catch(Exception)
                {

                System.Windows.Forms.MessageBox.Show("Scanner driver doesn't interpret delete blank pages command.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }

                // Handlers are attached and the recogniser window opened before Acquire, so no
                // device event is missed. The window sits 20 pixels to the right of this form, at
                // the same top.
                SubscribeToDeviceEvents();
                    felismero = new ReaderBackground(_directoryForImages, 2, _maxfeladat,Left+Width + 20,Top,_bceloke,_testbceloke);
                    felismero.Show();
                _currentDevice.Acquire(); // Start acquiring.
            }
            catch (TwainDeviceException ex)
            {
                _currentDevice.Close();
                    System.Windows.Forms.MessageBox.Show(ex.Message, "Acquiring error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
            
            
        }
    }

    /// <summary>
    /// Each handler added here has a matching removal in UnsubscribeFromDeviceEvents; the two lists
    /// must stay in step.
    /// </summary>
    private void SubscribeToDeviceEvents()
    {
        _currentDevice.ImageAcquiring += new EventHandler<ImageAcquiringEventArgs>(device_ImageAcquiring);
        _currentDevice.ImageAcquired += new EventHandler<ImageAcquiredEventArgs>(device_ImageAcquired);
        _currentDevice.ScanCompleted += new EventHandler(device_ScanCompleted);
        _currentDevice.ScanCanceled += new EventHandler(device_ScanCanceled);
        _currentDevice.ScanFailed += new EventHandler<ScanFailedEventArgs>(device_ScanFailed);
        _currentDevice.UserInterfaceClosed += new EventHandler(device_UserInterfaceClosed);
            _currentDevice.ScanFinished += device_ScanFinished;
    }

    /// <summary>
    /// Removing with new delegate instances works because delegates compare equal by target and
    /// method.
    /// </summary>
    private void UnsubscribeFromDeviceEvents()
    {
        _currentDevice.ImageAcquiring -= new EventHandler<ImageAcquiringEventArgs>(device_ImageAcquiring);
        _currentDevice.ImageAcquired -= new EventHandler<ImageAcquiredEventArgs>(device_ImageAcquired);
        _currentDevice.ScanCompleted -= new EventHandler(device_ScanCompleted);
        _currentDevice.ScanCanceled -= new EventHandler(device_ScanCanceled);
        _currentDevice.ScanFailed -= new EventHandler<ScanFailedEventArgs>(device_ScanFailed);
        _currentDevice.UserInterfaceClosed -= new EventHandler(device_UserInterfaceClosed);
        _currentDevice.ScanFinished -= device_ScanFinished;
    }

    /// <summary>
    /// Names the next image from the folder's counter.txt; a missing, unreadable or non-numeric
    /// counter counts as 0. The extension follows the file format: tif for TIFF, jpg for JFIF and
    /// bmp otherwise. For example, counter 7 with TIFF gives SCN00007.tif and stores 8, and with no
    /// file it gives SCN00000.tif and stores 1.
    /// </summary>
    void device_ImageAcquiring(object sender, ImageAcquiringEventArgs e)
    {
        string kiterjesztes="bmp";
        switch(e.FileFormat)
        {
            case TwainImageFileFormat.Tiff:    kiterjesztes="tif";break;
            case TwainImageFileFormat.Jfif:    kiterjesztes="jpg";break;
        }
        int szamlalo=0;
            String be="";
            try
            {
                be = System.IO.File.ReadAllText(_directoryForImages + "\\counter.txt");
            }
            catch (Exception)
            {   be = "";   }

            try
            { szamlalo = Int32.Parse(be);}
            catch (Exception)
            {   szamlalo=0;   }
        // Set image file name.
        e.Filename = Path.Combine(_directoryForImages, String.Format("SCN{0:D5}.{1}", szamlalo, kiterjesztes));

            szamlalo++;
            // Stored before the image is written, so the next image, even in a later run on the
            // same folder, gets the next number.
            System.IO.File.WriteAllText(_directoryForImages + "\\counter.txt", szamlalo.ToString());
        }

        /// <summary>
        /// Shows the saved file's name; Update repaints the label at once.
        /// </summary>
        private void device_ImageAcquired(object sender, ImageAcquiredEventArgs e)
    {
        scnlabel.Text = Path.GetFileName(e.Filename);
        scnlabel.Update();
    }

    private void device_ScanCompleted(object sender, EventArgs e)
    {
    }

    private void device_ScanCanceled(object sender, EventArgs e)
    {
    }

    private void device_UserInterfaceClosed(object sender, EventArgs e)
    {
    }

    private void device_ScanFailed(object sender, ScanFailedEventArgs e)
    {
    }
        /// <summary>
        /// Closes the device, then waits for the recogniser queue to empty, refreshing its label
        /// every 500 ms, before closing the form. This way the closing handler finds the queue
        /// empty and does not refuse.
        /// </summary>
        void device_ScanFinished(object sender, EventArgs e)
        {
            _currentDevice.Close();
            if (felismero!=null)
            while (felismero.GetQLen() != 0)
            {
                felismero.qlabupdate();
                System.Threading.Thread.Sleep(500);
            }
            this.Close();
        }

  /// <summary>
  /// Cancels closing while the recogniser still has queued work. Otherwise it disposes the
  /// recogniser, if there is one, and releases the scanner.
  /// </summary>
  private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
    {
            if (felismero != null)
            {
                if (felismero.GetQLen() == 0)
                {
                    this.felismero.Dispose();
                    szepenzar();
                }
                else
                {
                    MessageBox.Show("The recogniser runs in the background.","Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    e.Cancel = true;
                }
            }
            else
                szepenzar();
    }


    /// <summary>
    /// Detaches events and drops the current device, closes the manager only in scanning mode, and
    /// then disposes it; errors from Close and Dispose are swallowed. It can run twice per form,
    /// for example from mentoNEW and then from FormClosing, and the second call only disposes the
    /// manager again.
    /// </summary>
    private void szepenzar()
    {
        if (_currentDevice != null)
        {
            UnsubscribeFromDeviceEvents();
            _currentDevice = null;
        }

        if (_deviceManager != null)
        if (_uzemmod==0)
        if (_deviceManager.State==DeviceManagerState.Open)
        {
            try
            {
                _deviceManager.Close();
            }
            catch { }
        }
        try { _deviceManager.Dispose(); } catch { }
    }





        /// <summary>
        /// Shown handler: once the form is visible, starts the work for the mode set in beallitas.
        /// A mode other than 0, 1 or 2 does nothing.
        /// </summary>
        private void mgjelenik(object sender, EventArgs e)
        {
            if (_uzemmod==0)
            {
                this.Text = "Scanning " + _directoryForImages;
                AcquireImage(false);
            }
            if (_uzemmod == 1)
                {
                    this.Text = "New settings...";
                    this.profiluj();
                }
                if (_uzemmod == 2)
                {
                    this.Text = "Settings modification: "+_scanprofilnev;
                    this.profilmod();
                }
        }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    
    private System.Windows.Forms.Label scnlabel;
    private void InitializeComponent()
    {
            this.scnlabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // scnlabel
            // 
            this.scnlabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.scnlabel.Location = new System.Drawing.Point(135, 50);
            this.scnlabel.Name = "scnlabel";
            this.scnlabel.Size = new System.Drawing.Size(208, 23);
            this.scnlabel.TabIndex = 0;
            this.scnlabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ImageScanPro
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(505, 127);
            this.ControlBox = false;
            this.Controls.Add(this.scnlabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImageScanPro";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Image Scanning";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Shown += new System.EventHandler(this.mgjelenik);
            this.ResumeLayout(false);

    }
        /// <summary>
        /// Recogniser window created by AcquireImage just before acquiring. It stays null in the
        /// profile modes, which FormClosing and device_ScanFinished test for.
        /// </summary>
        private ReaderBackground felismero;
        #endregion
    }


}
