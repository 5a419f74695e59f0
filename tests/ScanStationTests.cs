/*
 * Drives the ScanStation main form and its background reader in process and checks the files they
 * leave in batch folders under the station folder in the user's Personal folder. A batch holds
 * numbered SCN pages as TIFFs, each with a .txt of its barcode, plus counter.txt. Building
 * documents yields name-scan.tif files, and release copies them with an .xml to the job's
 * destination and leaves a .snt marker. Profiles are .ocf files in the Profiles folder. Each test
 * uses its own uniquely named batch or profile and deletes it at the end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using AlnoLio;
using ValmeRo;
using Xunit;
using ZXing;

namespace Tests
{
    [Trait("Part", "ScanStation")]
    public class ScanStationTests
    {
        private static readonly string Station = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ImageCommons._capturestation);
        private static readonly string Batches = Path.Combine(Station, "Batches");
        private static readonly string Profiles = Path.Combine(Station, "Profiles");

        /// <summary>
        /// Clears the remembered folder and profile in the shared application settings first, so a
        /// form opened by one test does not start on another test's batch or profile; DoEvents then
        /// runs the messages queued by Show.
        /// </summary>
        private static mainfrm Open()
        {
            AlnoLio.Properties.Settings.Default.LastUsedFolder = "";
            AlnoLio.Properties.Settings.Default.LastUsedProfile = "";
            mainfrm f = new mainfrm();
            f.Show();
            Application.DoEvents();
            return f;
        }

        /// <summary>
        /// A batch folder of scanned pages, each SCN*.tif with the .txt the recogniser wrote.
        /// </summary>
        private static string Batch(params string[] barcodes)
        {
            string dir = Path.Combine(Batches, "t" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            for (int i = 0; i < barcodes.Length; i++)
            {
                // Pages are numbered from 0 in five digits, so Batch("", "INV0001") makes
                // SCN00000.tif with an empty .txt and SCN00001.tif with INV0001; every page image
                // itself is blank.
                string page = Path.Combine(dir, string.Format("SCN{0:D5}.tif", i));
                Samples.Tiff(page, Samples.Page());
                File.WriteAllText(Path.ChangeExtension(page, ".txt"), barcodes[i]);
            }
            return dir;
        }

        private static void OpenBatch(mainfrm f, string dir)
        {
            ListBox batches = Ui.Get<ListBox>(f, "lbBatches");
            // The batch list holds folder names, so the item is picked by the last part of the
            // folder's path.
            batches.SelectedItem = Path.GetFileName(dir);
            Ui.Click(f, "Open batch");
        }

        private static int Pages(string tif)
        {
            using (var t = new Vintasoft.Imaging.Codecs.ImageFiles.Tiff.TiffFile(tif))
            {
                return t.Pages.Count;
            }
        }

        /// <summary>
        /// Expects the virtual scanner among the devices, exactly the Invoices and Contracts jobs
        /// in that order with Invoices chosen, and the job-type based profile first in the profile
        /// list.
        /// </summary>
        [Fact]
        public void StartListsTheVirtualScannerJobsAndProfiles()
        {
            Ui.Run(() =>
            {
                mainfrm f = Open();
                Assert.Contains("Cymemex Virtual Scanner", Ui.Get<ComboBox>(f, "cbScanner").Items.Cast<object>());
                ComboBox jobs = Ui.Get<ComboBox>(f, "cbJob");
                Assert.Equal(new[] { "Invoices", "Contracts" }, jobs.Items.Cast<object>().Select(j => j.ToString()));
                Assert.Equal("Invoices", jobs.SelectedItem.ToString());
                Assert.Equal(ImageCommons._kotegtipusalapu, Ui.Get<ComboBox>(f, "cbProfile").Items[0]);
                f.Close();
            });
        }

        [Fact]
        public void BatchesAreCreatedOpenedAndDeleted()
        {
            Ui.Run(() =>
            {
                mainfrm f = Open();
                Label active = Ui.Get<Label>(f, "lbActive");
                string addendum = "A" + Guid.NewGuid().ToString("N").Substring(0, 6);
                Ui.Answer("Addendum to the batch name", Ui.Type(addendum));
                Ui.Click(f, "New batch");
                // With an addendum the batch name ends in a dash and the addendum, and the label
                // shows the folder name.
                Assert.EndsWith("-" + addendum, active.Text);
                string named = Path.Combine(Batches, active.Text);
                Assert.True(Directory.Exists(named));

                Ui.Answer("Addendum to the batch name", form => Ui.Click(form, "Skip"));
                Ui.Click(f, "New batch");
                // Skipping the addendum leaves a bare name of eight digits, a dash and six digits;
                // that folder is removed at once because the rest of the test does not use it.
                Assert.Matches(@"^\d{8}-\d{6}$", active.Text);
                Directory.Delete(Path.Combine(Batches, active.Text));

                OpenBatch(f, named);
                Assert.Equal(Path.GetFileName(named), active.Text);
                Ui.Answer("Delete batch", form => Ui.Click(form, "Yes"));
                Ui.Click(f, "Delete batch");
                Assert.False(Directory.Exists(named));
                // After deletion no batch is active and the label falls back to a dash.
                Assert.Equal("-", active.Text);
                f.Close();
            });
        }

        [Fact]
        public void ProfilesAreNamedSavedAndModified()
        {
            string name = "p" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Ui.Run(() =>
            {
                mainfrm f = Open();
                ComboBox profiles = Ui.Get<ComboBox>(f, "cbProfile");
                Ui.Answer("New profile name", Ui.Type(name));
                Ui.Click(f, "New profile");
                Assert.Equal(name, profiles.SelectedItem);
                string file = Path.Combine(Profiles, name + ".ocf");
                // A new profile is written to disk at once as an .ocf file with settings such as
                // PixelType.
                Assert.Contains("PixelType=", File.ReadAllText(file));

                // A taken name and an invalid one are refused; the dialog stays until Cancel.
                Ui.Answer("New profile name", Ui.Type(name));
                Ui.Answer("the profile exists", form => Ui.Click(form, "OK"));
                Ui.Answer("New profile name", Ui.Type("a b"));
                Ui.Answer("the profile exists", form => Ui.Click(form, "OK"));
                Ui.Answer("New profile name", form => Ui.Click(form, "Cancel"));
                Ui.Answer("Nothing saved", form => Ui.Click(form, "OK"));
                Ui.Click(f, "New profile");
                // Both the taken name and the name with a space bring up the same "the profile
                // exists" message, so it must have been shown twice.
                Assert.Equal(2, Ui.Seen.Count(s => s.Contains("the profile exists")));
                Assert.False(File.Exists(Path.Combine(Profiles, "a b.ocf")));

                // Hand-written settings, then Modify profile with this profile selected; the
                // asserts check that its values are still in the file afterwards.
                File.WriteAllText(file, "PixelType=RGB\nImageCompression=Jpeg\nResolution=300\nDuplexEnabled=True\nDiscardBlankPages=False\n");
                profiles.SelectedItem = name;
                Ui.Click(f, "Modify profile");
                Assert.Contains("Resolution=300", File.ReadAllText(file));
                Assert.Contains("PixelType=RGB", File.ReadAllText(file));

                // Index 0 is the job-type based profile, which is refused for modification.
                profiles.SelectedIndex = 0;
                Ui.Answer("cannot be modified", form => Ui.Click(form, "OK"));
                Ui.Click(f, "Modify profile");
                Assert.Contains(Ui.Seen, s => s.Contains("The job type based profile cannot be modified!"));
                File.Delete(file);
                f.Close();
            });
        }

        [Fact]
        public void ScanWritesTheFeederPagesAndTheirBarcodes()
        {
            // Four feeder pages: a Code 128 INV0001, a page with only a black bar, a blank page
            // and a Code 39 INV0002. The bar keeps page 2 from counting as blank, so it stays in
            // the batch with an empty barcode.
            string feeder = Samples.TempFolder("feeder");
            Samples.Page("INV0001", BarcodeFormat.CODE_128).Save(Path.Combine(feeder, "p1.png"));
            Bitmap marked = Samples.Page();
            using (Graphics g = Graphics.FromImage(marked))
            {
                g.FillRectangle(Brushes.Black, 100, 100, 200, 20);
            }
            marked.Save(Path.Combine(feeder, "p2.png"));
            Samples.Page().Save(Path.Combine(feeder, "p3.png"));
            Samples.Page("INV0002", BarcodeFormat.CODE_39).Save(Path.Combine(feeder, "p4.png"));
            Environment.SetEnvironmentVariable(Vintasoft.Twain.Device.FeederVariable, feeder);
            // With no arguments Batch makes an empty batch folder, so the scan numbers its pages
            // from 0.
            string dir = Batch();
            Ui.Run(() =>
            {
                mainfrm f = Open();
                OpenBatch(f, dir);
                Ui.Click(f, "Scan");
                f.Close();
            });
            // The blank page is discarded (the Invoices job deletes blank pages).
            Assert.Equal("3", File.ReadAllText(Path.Combine(dir, "counter.txt")));
            // The .txt files may be written after the scan returns, so the test polls for up to 30
            // seconds.
            Assert.True(Samples.WaitFor(() => Directory.GetFiles(dir, "SCN*.txt").Length == 3, 30));
            Assert.Equal(new[] { "INV0001", "", "INV0002" },
                new[] { 0, 1, 2 }.Select(i => File.ReadAllText(Path.Combine(dir, string.Format("SCN{0:D5}.txt", i)))));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void BuildDocumentsGroupsPagesFromEachBarcodePage()
        {
            // The first page has no barcode and no barcode page before it, so it joins no
            // document; INV0001 takes itself and the blank page after it (2 pages), INV0002 only
            // itself (1).
            string dir = Batch("", "INV0001", "", "INV0002");
            Ui.Run(() =>
            {
                mainfrm f = Open();
                OpenBatch(f, dir);
                Ui.Click(f, "Build documents");
                f.Close();
            });
            Assert.Equal(new[] { "INV0001-scan.tif", "INV0002-scan.tif" },
                Directory.GetFiles(dir, "*-scan.tif").Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal(2, Pages(Path.Combine(dir, "INV0001-scan.tif")));
            Assert.Equal(1, Pages(Path.Combine(dir, "INV0002-scan.tif")));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void StopHaltsBuildingDocuments()
        {
            // Forty pages, each with its own barcode, would make forty one-page documents, INV0000
            // to INV0039.
            string dir = Batch(Enumerable.Range(0, 40).Select(i => "INV" + i.ToString("D4")).ToArray());
            Ui.Run(() =>
            {
                mainfrm f = Open();
                OpenBatch(f, dir);
                Ui.Answer("Build output documents", form => Ui.Click(form, "Stop"));
                Ui.Click(f, "Build documents");
                f.Close();
            });
            // At most 38 of the 40 documents may exist, so Stop must have cut the run at least two
            // documents short.
            Assert.InRange(Directory.GetFiles(dir, "*-scan.tif").Length, 0, 38);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void NewDocumentJoinsTheSelectedPagesUnderATypedBarcode()
        {
            string dir = Batch("", "", "");
            Ui.Run(() =>
            {
                mainfrm f = Open();
                OpenBatch(f, dir);
                ListView pages = Ui.Get<ListView>(f, "lvPages");
                // Pages 1 and 2 of three blank pages are joined into one 2-page document.
                pages.Items[1].Selected = true;
                pages.Items[2].Selected = true;
                Ui.Answer("New document", Ui.Type("INV0009"));
                Ui.Click(f, "New document");
                Assert.Equal(2, Pages(Path.Combine(dir, "INV0009-scan.tif")));

                // A barcode already used and one with a dash are both rejected as illegal before
                // Cancel ends the dialog; the single file afterwards shows neither was written.
                Ui.Answer("New document", Ui.Type("INV0009"));
                Ui.Answer("Illegal barcode", form => Ui.Click(form, "OK"));
                Ui.Answer("New document", Ui.Type("INV-1"));
                Ui.Answer("Illegal barcode", form => Ui.Click(form, "OK"));
                Ui.Answer("New document", form => Ui.Click(form, "Cancel"));
                Ui.Click(f, "New document");
                Assert.Equal(2, Ui.Seen.Count(s => s.Contains("Illegal barcode")));
                f.Close();
            });
            Assert.Single(Directory.GetFiles(dir, "*-scan.tif"));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ReleaseCopiesNewThenAllPrefixedDocuments()
        {
            string dir = Batch();
            string dest = Samples.TempFolder("release");
            // INV0001 has two pages, INV0002 already has a .snt marker as if released before,
            // INV0003 is not an image and XYZ0001 has a different prefix.
            Samples.Tiff(Path.Combine(dir, "INV0001-scan.tif"), Samples.Page(), Samples.Page());
            Samples.Tiff(Path.Combine(dir, "INV0002-scan.tif"), Samples.Page());
            File.WriteAllText(Path.Combine(dir, "INV0002-scan.snt"), "");
            File.WriteAllText(Path.Combine(dir, "INV0003-scan.tif"), "not an image");
            Samples.Tiff(Path.Combine(dir, "XYZ0001-scan.tif"), Samples.Page());
            Ui.Run(() =>
            {
                mainfrm f = Open();
                OpenBatch(f, dir);
                ((Job)Ui.Get<ComboBox>(f, "cbJob").SelectedItem).imagedestinationfolder = dest;
                Ui.Answer("Release of documents", form =>
                {
                    // All four -scan.tif files are listed, the unreadable one and the one with the
                    // other prefix included.
                    Assert.Equal(4, Ui.All<ListBox>(form).Single().Items.Count);
                    Ui.Click(form, "Release new files only");
                    // A document with a .snt file counts as sent, so releasing new files only
                    // skips INV0002; releasing all files then copies it too.
                    Assert.False(File.Exists(Path.Combine(dest, "INV0002.tif")));
                    Ui.Click(form, "Release all files");
                    Ui.Click(form, "Close");
                });
                Ui.Click(f, "Release");
                f.Close();
            });
            // Released names drop -scan, each comes with an .xml, and XYZ0001 is not released.
            Assert.Equal(new[] { "INV0001.tif", "INV0001.xml", "INV0002.tif", "INV0002.xml", "INV0003.tif", "INV0003.xml" },
                Directory.GetFiles(dest).Select(Path.GetFileName).OrderBy(n => n));
            XElement xml = XElement.Load(Path.Combine(dest, "INV0001.xml"));
            Assert.Equal("2", xml.Element("PageCount").Value);
            Assert.Equal("Invoices", xml.Element("JobTitle").Value);
            // A file that cannot be read as an image counts as one page.
            Assert.Equal("1", XElement.Load(Path.Combine(dest, "INV0003.xml")).Element("PageCount").Value);
            Assert.True(File.Exists(Path.Combine(dir, "INV0001-scan.snt")));
            Assert.False(File.Exists(Path.Combine(dir, "XYZ0001-scan.snt")));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void PrefixNeedsTwoMoreCharacters()
        {
            // The prefix must start the barcode and be followed by at least two characters: AB1
            // has only one more, and XAB12 starts with X.
            Assert.False(ReaderBackground.prefixchecker("AB1", "AB"));
            Assert.True(ReaderBackground.prefixchecker("AB12", "AB"));
            Assert.False(ReaderBackground.prefixchecker("XAB12", "AB"));
        }

        /// <summary>
        /// Batch("INV0001") makes SCN00000 with a .txt, and SCN00001 is added without one; mode 1
        /// queues both, mode 2 only the unread SCN00001, mode 0 neither.
        /// </summary>
        [Fact]
        public void ReaderModeOneQueuesEveryPageAndModeTwoOnlyUnread()
        {
            string dir = Batch("INV0001");
            Samples.Tiff(Path.Combine(dir, "SCN00001.tif"), Samples.Page());
            Ui.Run(() =>
            {
                foreach (int[] mode in new[] { new[] { 1, 2 }, new[] { 2, 1 }, new[] { 0, 0 } })
                {
                    ReaderBackground r = new ReaderBackground(dir, mode[0], 1, 0, 0, "INV", "INV");
                    Assert.Equal(mode[1], r.GetQLen());
                    r.Show();
                    r.Close();
                }
            });
            // A page that does not open as an image gets an empty result, and the pages after it
            // are still read by the one worker.
            File.WriteAllText(Path.Combine(dir, "SCN00002.tif"), "not an image");
            Samples.Tiff(Path.Combine(dir, "SCN00003.tif"), Samples.Page("INV0003", BarcodeFormat.CODE_128));
            Ui.Run(() =>
            {
                ReaderBackground r = new ReaderBackground(dir, 2, 1, 0, 0, "INV", "INV");
                r.Show();
                // DoEvents inside the wait lets the reader form keep processing messages while
                // this thread polls; the wait ends once the last page's .txt exists.
                Assert.True(Samples.WaitFor(() =>
                {
                    Application.DoEvents();
                    return File.Exists(Path.Combine(dir, "SCN00003.txt"));
                }));
                r.Close();
            });
            Assert.Equal("", File.ReadAllText(Path.Combine(dir, "SCN00002.txt")));
            Assert.Equal("INV0003", File.ReadAllText(Path.Combine(dir, "SCN00003.txt")));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ScanNumbersPagesOnFromTheCounter()
        {
            string feeder = Samples.TempFolder("feeder");
            Samples.Page("INV0042", BarcodeFormat.CODE_128).Save(Path.Combine(feeder, "p1.png"));
            Environment.SetEnvironmentVariable(Vintasoft.Twain.Device.FeederVariable, feeder);
            string dir = Batch();
            File.WriteAllText(Path.Combine(dir, "counter.txt"), "42");
            Ui.Run(() =>
            {
                mainfrm f = Open();
                OpenBatch(f, dir);
                Ui.Click(f, "Scan");
                f.Close();
            });
            // Numbering continues from counter.txt: 42 gives SCN00042.tif and leaves 43 for the
            // next page.
            Assert.True(File.Exists(Path.Combine(dir, "SCN00042.tif")));
            Assert.Equal("43", File.ReadAllText(Path.Combine(dir, "counter.txt")));

            // A profile whose file is gone is reported, and the scan goes on with the job's settings.
            string name = "p" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Directory.CreateDirectory(Profiles);
            File.WriteAllText(Path.Combine(Profiles, name + ".ocf"), "PixelType=BW\n");
            Ui.Run(() =>
            {
                mainfrm f = Open();
                OpenBatch(f, dir);
                Ui.Get<ComboBox>(f, "cbProfile").SelectedItem = name;
                // The profile file is removed after it is selected, so loading it fails at scan
                // time.
                File.Delete(Path.Combine(Profiles, name + ".ocf"));
                Ui.Answer("Couldn't load scanner driver special settings", form => Ui.Click(form, "OK"));
                Ui.Click(f, "Scan");
                f.Close();
            });
            // The scan still adds a page, numbered 43 from the counter the first scan left; the
            // feeder variable still points at the same folder.
            Assert.True(File.Exists(Path.Combine(dir, "SCN00043.tif")));
            Directory.Delete(dir, true);
        }
    }
}
