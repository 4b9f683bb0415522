/*
 * Tests of the version 14 upgrade: the wizard pages, the progress dialog, CopyInfo.StartCopy with
 * its document choices, the settings reader AdressPLUSDirInfo and FolderUtil. The source
 * installation has no registry entry and keeps its settings in globalsettings.xdb, with an active
 * DocMan node and a SerialMailerWizard node. The target is registered under the V11 class id and
 * keeps its data in Eigene. The constructor writes the real folder roots into both settings files
 * in place of ROOT.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Gardatra.UpgradeTo14;
using Microsoft.Win32;
using Xunit;

namespace Gardatra.Tests
{
    public class UpgradeTo14Tests : IDisposable
    {
        /// <summary>
        /// RootDir holds ROOT until the constructor replaces it, so the documents live in the
        /// source's Dokumente folder.
        /// </summary>
        const string DocMan = "<Node Name=\"DocMan\"><Value Name=\"RootDir\">ROOT/Dokumente</Value><Value Name=\"Aktiviert\">True</Value></Node>";
        readonly Installation source = new Installation(null, "<Value Name=\"UseCurrentPath\">True</Value>" + DocMan, "globalsettings.xdb",
            "<Node Name=\"SerialMailerWizard\"><Value Name=\"Vorlage\">Brief</Value></Node>");
        /// <summary>
        /// Despite the trailing backslash in SystemDataPath, the result is the plain Eigene path,
        /// as InstallationIsReadFromItsSettings checks.
        /// </summary>
        readonly Installation target = new Installation(Installation.V11, "<Value Name=\"UseCurrentPath\">False</Value><Value Name=\"SystemDataPath\">ROOT/Eigene\\</Value>");

        public UpgradeTo14Tests()
        {
            source.Write("System/globalsettings.xdb", source.Read("System/globalsettings.xdb").Replace("ROOT", source.Root));
            // globalsettings.xdb is read in preference to winplus.xdb.
            source.Write("System/winplus.xdb", "<Settings><Node Name=\"System\"><Node Name=\"Settings\"><Value Name=\"UseCurrentPath\">False</Value>" +
                "<Value Name=\"SystemDataPath\">/falsch</Value></Node></Node></Settings>");
            target.Write("System/winplus.xdb", target.Read("System/winplus.xdb").Replace("ROOT", target.Root));
            Directory.CreateDirectory(target["Eigene"]);
            source.Write("Daten/Kunden.adr", "kunden");
            // Two databases, so the wizard test can untick one and see it left out.
            source.Write("Daten/Lief.adr", "lieferanten");
            source.Write("Dokumente/Kunde1/brief.doc", "brief");
        }

        public void Dispose()
        {
            source.Dispose();
            target.Dispose();
        }

        /// <summary>
        /// Searches all nested controls and takes the first match; a missing name throws on the
        /// empty result.
        /// </summary>
        static Control Find(Control parent, string name) => parent.Controls.Find(name, true)[0];

        /// <summary>
        /// PerformClick raises Click only on a visible, enabled button, which is why the forms are
        /// shown first.
        /// </summary>
        static void Click(Control parent, string name) => ((Button)Find(parent, name)).PerformClick();

        /// <summary>
        /// Builds the choice PageChoose would make: source and target by system folder, the
        /// document root inside the target, Documents added to the copy items, and originals
        /// deleted after copying.
        /// </summary>
        CopyInfo Chosen(CopyInfo.DocumentUpgradeType documents)
        {
            CopyInfo ci = new CopyInfo();
            ci.SetSourceDir(new AdressPLUSDirInfo(source["System"], AdressPLUSDirInfo.APPathType.SystemPath));
            ci.DestDir = new AdressPLUSDirInfo(target["System"], AdressPLUSDirInfo.APPathType.SystemPath);
            ci.DestDir.DocumentRootPath = target["Dokumente"];
            ci.CopyItems |= (int)CopyInfo.CopyItem.Documents;
            ci.DocManUpgradeInfo = documents;
            ci.DeleteDocumentsAfterCopy = true;
            return ci;
        }

        [Fact]
        public void LanguageComesFromTheRegistry()
        {
            CultureInfo before = Thread.CurrentThread.CurrentUICulture;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\gardatra"))
                key.SetValue("Language", "1036");
            try
            {
                // The stored value must make InitLanguage return fr-FR and also set it as the UI
                // culture.
                Assert.Equal("fr-FR", Gardatra.Resource.Res.InitLanguage());
                Assert.Equal("fr-FR", Thread.CurrentThread.CurrentUICulture.Name);
            }
            finally
            {
                // Restored in finally so later tests see the UI culture and registry they expect.
                Thread.CurrentThread.CurrentUICulture = before;
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\gardatra", false);
            }
        }

        [Fact]
        public void WizardMovesBetweenItsPages()
        {
            using (SheetUpgrade sheet = new SheetUpgrade())
            {
                // Shown so its buttons can be clicked; the welcome page comes first and Finish
                // stays hidden.
                sheet.Show();
                Assert.Equal("Upgrade auf Version 14", sheet.Text);
                Assert.Equal("Weiter >", Find(sheet, "m_nextButton").Text);
                Assert.True(sheet.Controls.OfType<PageWelcome>().Single().Visible);
                Assert.False(Find(sheet, "m_finishButton").Visible);

                Click(sheet, "m_nextButton");
                Assert.True(sheet.Controls.OfType<PageChoose>().Single().Visible);
                // Back hides PageChoose again and shows the welcome page.
                Click(sheet, "m_backButton");
                Assert.True(sheet.Controls.OfType<PageWelcome>().Single().Visible);
                Assert.False(sheet.Controls.OfType<PageChoose>().Single().Visible);

                Click(sheet, "m_cancelButton");
                Assert.Equal(DialogResult.Cancel, sheet.DialogResult);
            }
        }

        [Fact]
        public void WizardChoiceIsCopiedWithTheProgressDialog()
        {
            source.Write("Benutzer/Hans/Liste.fm1", "format");
            source.Write("System/Serialmails/mail.txt", "mail");
            source.Write("System/NavPane/nav.xml", "nav");
            source.Write("System/Reports/bericht.rpt", "bericht");
            // An installation without groups is copied all the same.
            Directory.Delete(source["Gruppen"]);

            using (SheetUpgrade sheet = new SheetUpgrade())
            {
                sheet.Show();
                Click(sheet, "m_nextButton");
                Find(sheet, "m_sourcePath").Text = source["System"];
                Find(sheet, "m_targetPath").Text = target["System"];
                // Next on PageChoose validates and stores the folders, and PageDatabases then
                // lists both source databases ticked.
                Click(sheet, "m_nextButton");
                CheckedListBox databases = (CheckedListBox)Find(sheet, "m_databases");
                Assert.Equal(2, databases.CheckedItems.Count);
                // Unticking Lief.adr removes it from CopyInfo.Databases when Finish calls that
                // page's OnWizardNext.
                databases.SetItemChecked(databases.Items.IndexOf("Lief.adr"), false);
                Click(sheet, "m_finishButton");
                Assert.Equal(DialogResult.OK, sheet.DialogResult);

                using (DlgProgress progress = new DlgProgress())
                {
                    progress.Show();
                    // SetText serves as the callback and returns false as long as Cancel has not
                    // been pressed.
                    Assert.Equal(CopyInfo.CopyResult.OK, sheet.ci.StartCopy(progress.SetText));
                }
            }

            // Databases land in the target's data folder Eigene, not in Daten.
            Assert.Equal("kunden", target.Read("Eigene/Kunden.adr"));
            Assert.False(File.Exists(target["Eigene/Lief.adr"]));
            foreach (string file in new[] { "Benutzer/Hans/Liste.fm1", "System/Serialmails/mail.txt", "System/NavPane/nav.xml", "System/Reports/bericht.rpt" })
                Assert.Equal(source.Read(file), target.Read(file));
            // The SerialMailerWizard node from globalsettings.xdb is carried into the target's
            // winplus.xdb.
            Assert.Contains("<Value Name=\"Vorlage\">Brief</Value>", target.Read("System/winplus.xdb"));
            // Documents were not chosen: they stay where they are.
            Assert.True(File.Exists(source["Dokumente/Kunde1/brief.doc"]));
        }

        [Fact]
        public void CancelInTheProgressDialogStopsTheCopy()
        {
            CopyInfo ci = Chosen(CopyInfo.DocumentUpgradeType.CopyToNewLocation);
            using (DlgProgress progress = new DlgProgress())
            {
                progress.Show();
                // Clicked before the copy starts, so the first SetText already reports cancel and
                // nothing is written.
                Click(progress, "m_cancelButton");
                Assert.Equal(CopyInfo.CopyResult.Cancel, ci.StartCopy(progress.SetText));
            }
            Assert.False(File.Exists(target["Eigene/Kunden.adr"]));

            // A cancel while the documents are copied keeps the originals.
            bool cancelled = false;
            // With |=, the callback keeps returning true once brief.doc has been named, so the run
            // ends in Cancel even with DeleteDocumentsAfterCopy set.
            Assert.Equal(CopyInfo.CopyResult.Cancel, ci.StartCopy(name => cancelled |= name.EndsWith("brief.doc")));
            Assert.True(File.Exists(source["Dokumente/Kunde1/brief.doc"]));
        }

        [Theory]
        [InlineData(CopyInfo.DocumentUpgradeType.LeaveAtSameLocation)]
        [InlineData(CopyInfo.DocumentUpgradeType.CopyToNewLocation)]
        [InlineData(CopyInfo.DocumentUpgradeType.DeactivateDocumentManagement)]
        public void DocumentsFollowTheChoice(CopyInfo.DocumentUpgradeType documents)
        {
            Assert.Equal(CopyInfo.CopyResult.OK, Chosen(documents).StartCopy(name => false));

            AdressPLUSDirInfo result = new AdressPLUSDirInfo(target["System"], AdressPLUSDirInfo.APPathType.SystemPath);
            // Only CopyToNewLocation moves the documents: the root then points into the target and
            // the source folder is gone. LeaveAtSameLocation keeps the source root, and
            // DeactivateDocumentManagement clears the root and switches management off.
            bool moved = documents == CopyInfo.DocumentUpgradeType.CopyToNewLocation;
            Assert.Equal(documents != CopyInfo.DocumentUpgradeType.DeactivateDocumentManagement, result.DocumentManagementActive);
            Assert.Equal(documents == CopyInfo.DocumentUpgradeType.DeactivateDocumentManagement ? "" : (moved ? target : source)["Dokumente"],
                result.DocumentRootPath);
            Assert.Equal(moved, File.Exists(target["Dokumente/Kunde1/brief.doc"]));
            Assert.Equal(!moved, Directory.Exists(source["Dokumente"]));
        }

        [Fact]
        public void InstallationIsReadFromItsSettings()
        {
            AdressPLUSDirInfo fromSystem = new AdressPLUSDirInfo(source["System"], AdressPLUSDirInfo.APPathType.SystemPath);
            // With UseCurrentPath True, the data folder is Daten beside System, joined with a
            // backslash.
            Assert.Equal(source.Root + "\\Daten", fromSystem.DataPath);
            Assert.Equal(source["Dokumente"], fromSystem.DocumentRootPath);
            Assert.True(fromSystem.DocumentManagementActive);

            // Lookup by class id: Programm comes from the registered executable path, System from
            // winplus.sys, and the data folder from SystemDataPath.
            AdressPLUSDirInfo fromRegistry = new AdressPLUSDirInfo(Installation.V11, false);
            Assert.Equal(target["Programm"], fromRegistry.ProgrammPath);
            Assert.Equal(target["System"], fromRegistry.SystemPath);
            Assert.Equal(target["Eigene"], fromRegistry.DataPath);
            // The target settings have no DocMan node, and document management reads as inactive.
            Assert.False(fromRegistry.DocumentManagementActive);
        }

        [Fact]
        public void CopyFileWritesANumberedCopyOnlyOnce()
        {
            target.Write("System/Liste.fm1", "neu");
            source.Write("System/Liste.fm1", "alt");
            string from = source["System/Liste.fm1"], to = target["System/Liste.fm1"];

            Assert.True(FolderUtil.CopyFile(from, to, FolderUtil.CopyFileOption.WriteAsNewFileName));
            // A second call finds the numbered copy identical and writes nothing further.
            Assert.False(FolderUtil.CopyFile(from, to, FolderUtil.CopyFileOption.WriteAsNewFileName));
            Assert.Equal("neu", target.Read("System/Liste.fm1"));
            Assert.Equal("alt", target.Read("System/Liste (1).fm1"));
            Assert.False(File.Exists(target["System/Liste (2).fm1"]));
            // A missing source is no fault.
            Assert.True(FolderUtil.CopyFile(source["System/fehlt.fm1"], to, FolderUtil.CopyFileOption.Overwrite));
        }

        [Fact]
        public void DeleteAllFilesRemovesTheTreeAndReportsEachFile()
        {
            CopyFaults faults = new CopyFaults();
            int reported = 0;
            // The tree holds a single file, so the callback runs exactly once.
            FolderUtil.DeleteAllFiles(source["Dokumente"], faults, name => { reported++; return true; });

            Assert.False(Directory.Exists(source["Dokumente"]));
            Assert.Equal(1, reported);
            Assert.Empty(faults);
        }

        [Fact]
        public void DeleteDirectoryKeepsAFailedDeleteUnlessCancelled()
        {
            string locked = source["Dokumente/Kunde1/brief.doc"];
            // chattr +i makes the file immutable, so deleting it fails.
            Process.Start("chattr", "+i " + locked).WaitForExit();
            try
            {
                CopyFaults faults = new CopyFaults();
                // The failed delete is recorded as one fault.
                FolderUtil.DeleteDirectory(source["Dokumente"], faults, name => false);
                Assert.Single(faults);
                // Calling again with a callback that returns true adds no second fault.
                FolderUtil.DeleteDirectory(source["Dokumente"], faults, name => true);
                Assert.Single(faults);
            }
            finally
            {
                // The flag is removed in finally so Dispose can delete the folder.
                Process.Start("chattr", "-i " + locked).WaitForExit();
            }
        }
    }
}
