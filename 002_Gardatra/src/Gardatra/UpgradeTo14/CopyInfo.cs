/*
 * Copies an older installation's data from a source directory set to a destination set, step by
 * step as chosen by the CopyItems bit mask, and then reports faults. SetSourceDir must run first:
 * it stores the source and collects its .adl/.adr database files into Databases, which StartCopy
 * copies last. StartCopy calls the Progress callback before each step, and FolderUtil calls it for
 * each file; a true return at a checked call yields CopyResult.Cancel. Faults from folder copies,
 * document copies and source deletions go into three CopyFaults lists, and any fault is logged,
 * shown in message boxes and followed by opening the log file. The two settings methods write into
 * the destination's settings files through the COM settings manager.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using log4net.Config;
using log4net.Appender;
using log4net;
using log4net.Core;
using APSettingsManagerModuleLib;
using System.Windows.Forms;

namespace Gardatra.UpgradeTo14
{
    public class CopyInfo
    {
        /// <summary>
        /// Logger for the fault report at the end of StartCopy; ShowProtocol also searches its
        /// repository for the file appender whose log it opens.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

       #region richtige Codierung

        /// <summary>
        /// Outcome of StartCopy: Cancel when the progress callback asked to stop, Error when any
        /// fault was collected, otherwise OK.
        /// </summary>
        public enum CopyResult
        {
            OK,Cancel,Error
        }

        /// <summary>
        /// Single-bit values that are added into CopyItems and tested one at a time with a bitwise
        /// AND in StartCopy.
        /// </summary>
        public enum CopyItem
        {
            UserDB  = 0x0001,
            UserFormats = 0x0002,
            SystemFormats = 0x0004,
            WinPlusXDB = 0x0008,
            SystemDB = 0x0010,
            TermineMDB = 0x0020,
            Documents = 0x0040
        }

        /// <summary>
        /// Decides document handling when the Documents bit is set: leave them at the source root,
        /// copy them to the destination root, or switch document management off in the destination
        /// settings.
        /// </summary>
        public enum DocumentUpgradeType
        { 
            LeaveAtSameLocation,
            CopyToNewLocation,
            DeactivateDocumentManagement
        }
        #endregion

        //Zeiger auf die callbackfunktion
        public delegate bool Progress(string FileName);

        /// <summary>
        /// Set only through SetSourceDir, which also rebuilds Databases; StartCopy reads both, so
        /// SetSourceDir must run before it.
        /// </summary>
        private AdressPLUSDirInfo _SourceDir;

        public AdressPLUSDirInfo SourceDir
        {
            get { return _SourceDir; }
        }

        /// <summary>
        /// Assigned directly by the caller and needed before StartCopy, because every destination
        /// path is built from it.
        /// </summary>
        public AdressPLUSDirInfo DestDir;

        /// <summary>
        /// FileInfo objects for the database files found by SetSourceDir; null until SetSourceDir
        /// runs and rebuilt on each call.
        /// </summary>
        public ArrayList Databases;
        public DocumentUpgradeType DocManUpgradeInfo = DocumentUpgradeType.LeaveAtSameLocation;
        /// <summary>
        /// Read only when DocManUpgradeInfo is CopyToNewLocation, and acted on only if the document
        /// copy produced no faults.
        /// </summary>
        public bool DeleteDocumentsAfterCopy = false;

        /// <summary>
        /// Default mask 0x01+0x02+0x04+0x08+0x10+0x20 = 63, which is every item except Documents
        /// (0x40). By default the document step is skipped, and StartCopy takes its else branch for
        /// Docman.adl.
        /// </summary>
        public int CopyItems = (int)CopyItem.UserDB + (int)CopyItem.UserFormats + (int)CopyItem.SystemFormats
            + (int)CopyItem.WinPlusXDB + (int)CopyItem.SystemDB + (int)CopyItem.TermineMDB;
        
        public CopyInfo()
        {
        }

        /// <summary>
        /// Stores the source set and lists its database files. Example: a DataPath holding
        /// "Kunden.ADR", "Kunden.adl" and "Notiz.txt" yields the first two, since the last three
        /// characters are lower-cased before the test. An empty DataPath leaves Databases empty. A
        /// folder that can't be listed returns with Databases empty, and any other error is shown
        /// in a message box.
        /// </summary>
        public void SetSourceDir(AdressPLUSDirInfo sourceDir)
        {
            _SourceDir = sourceDir;
            Databases = new ArrayList();

            // wenn der Pfad ordentlich ist, die Datenbankdateien in Databases übernehmen
            if (_SourceDir.DataPath.Length > 0)
            {
                try
                {
                    DirectoryInfo d = new DirectoryInfo(_SourceDir.DataPath);
                    FileInfo[] fi;
                    try
                    {
                        fi = d.GetFiles();
                    }
                    catch
                    {
                        return;
                    }

                    for (int nCountFile = 0; nCountFile < fi.Length; nCountFile++)
                    {
                        string fn = fi[nCountFile].Name;
                        // Names of three characters or fewer are skipped before the last three
                        // characters are taken.
                        if (fn.Length > 3)
                        {
                            string ext = fn.Substring(fn.Length - 3).ToLower();
                            if ((ext == "adl") || (ext == "adr"))
                            {
                                // StartCopy later uses this entry's FullName and DirectoryName to
                                // build the destination path.
                                Databases.Add(new FileInfo(fi[nCountFile].FullName));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Writes the chosen document handling into the destination settings. It must run after
        /// Docman files and documents are copied, because it points RootDir at the source or
        /// destination root to match DocManUpgradeInfo. An error is added to faults, and the COM
        /// objects are always released.
        /// </summary>
        private void UpdateDocumentSettings(CopyFaults faults)
        {
            IAPSettingsManager settingsManager = null;
            IAPSettings settings = null;
            IAPSettingsNode docManNode = null;

            try
            {
                settingsManager = new APSettingsManagerClass();
                string globalSettings = DestDir.SystemPath + "\\globalsettings.xdb";
                string xdbManager = DestDir.SystemPath + "\\winplus.xdb";

                if (File.Exists(globalSettings))
                    settings = settingsManager.OpenFileBasedSettings(globalSettings);
                else
                    //als settings nehmen wir die winplus.xdb
                    settings = settingsManager.OpenXDBFileBasedSettings(xdbManager, false);

                docManNode = settings.OpenNode("System:Settings:DocMan", true, true);

                // If no node comes back, the switch is skipped but Save still runs on the opened
                // settings.
                if (docManNode != null)
                {
                    switch (DocManUpgradeInfo)
                    {
                        case DocumentUpgradeType.LeaveAtSameLocation:
                            docManNode.SetBool("Aktiviert", true);
                            // LeaveAtSameLocation keeps documents where they are, so RootDir
                            // points at the source root; CopyToNewLocation points it at the
                            // destination root the documents were copied to.
                            docManNode.SetString("RootDir", SourceDir.DocumentRootPath);
                            break;
                        case DocumentUpgradeType.CopyToNewLocation:
                            docManNode.SetBool("Aktiviert", true);
                            docManNode.SetString("RootDir", DestDir.DocumentRootPath);
                            break;
                        case DocumentUpgradeType.DeactivateDocumentManagement:
                            // Only the Aktiviert flag is cleared; RootDir keeps whatever value it
                            // had.
                            docManNode.SetBool("Aktiviert", false);
                            break;
                    }
                }

                settings.Save();
            }
            catch (Exception ex)
            {
                // A failure while opening, writing or saving is recorded against the destination
                // system path with an empty destination, and StartCopy reports it among the
                // document faults.
                faults.Add(new CopyFault(false, DestDir.SystemPath, "", ex.Message));
            }
           finally
            {
                // Each COM object is released once, node before settings before manager; the null
                // checks cover a failure part-way through the try block.
                if (docManNode != null && Marshal.IsComObject(docManNode)) Marshal.ReleaseComObject(docManNode);
                if (settings != null && Marshal.IsComObject(settings)) Marshal.ReleaseComObject(settings);
                if (settingsManager != null && Marshal.IsComObject(settingsManager)) Marshal.ReleaseComObject(settingsManager);
            }
        }

        /// <summary>
        /// Copies the SerialMailerWizard node from the source settings into the destination
        /// settings, and saves only the destination. The same file choice applies as in
        /// UpdateDocumentSettings, and an error is added to faults.
        /// </summary>
        private void UpdateSerialMailerSettings(CopyFaults faults)
        {
            IAPSettingsManager settingsManager = null;
            IAPSettings sourceSettings = null;
            IAPSettings settings = null;
            IAPSettingsNode sourceNode = null;
            IAPSettingsNode destNode = null;

            try
            {
                settingsManager = new APSettingsManagerClass();
                string sourceglobalSettings = SourceDir.SystemPath + "\\globalsettings.xdb";
                string sourcexdbManager = SourceDir.SystemPath + "\\winplus.xdb";
                string destglobalSettings = DestDir.SystemPath + "\\globalsettings.xdb";
                string destxdbManager = DestDir.SystemPath + "\\winplus.xdb";

                if (File.Exists(sourceglobalSettings))
                    settings = settingsManager.OpenFileBasedSettings(sourceglobalSettings);
                else
                    settings = settingsManager.OpenXDBFileBasedSettings(sourcexdbManager, false);

                sourceNode = settings.OpenNode("SerialMailerWizard", true, true);
                // The source reference is kept here because settings is overwritten next, and both
                // objects must be released in finally.
                sourceSettings = settings;

                // settings is reused for the destination, so the Save below refers to the
                // destination settings.
                if (File.Exists(destglobalSettings))
                    settings = settingsManager.OpenFileBasedSettings(destglobalSettings);
                else
                    settings = settingsManager.OpenXDBFileBasedSettings(destxdbManager, false);

                destNode = settings.OpenNode("SerialMailerWizard", true, true);

                // Copies the source node's content into the destination node opened just above.
                destNode.CopyNode(sourceNode, destNode, true);

                settings.Save();
            }
            catch (Exception ex)
            {
                // The fault names both system paths; StartCopy passes fileCopyFaults, so this
                // counts as a file copy error.
                faults.Add(new CopyFault(false, SourceDir.SystemPath, DestDir.SystemPath, ex.Message));
            }
            finally
            {
                if (sourceNode != null && Marshal.IsComObject(sourceNode)) Marshal.ReleaseComObject(sourceNode);
                if (destNode != null && Marshal.IsComObject(destNode)) Marshal.ReleaseComObject(destNode);
                // If opening the destination throws, settings still refers to the source object,
                // the same one as sourceSettings. This line is then skipped and the next one
                // releases that object once.
                if (sourceSettings != null && sourceSettings != settings && Marshal.IsComObject(sourceSettings)) Marshal.ReleaseComObject(sourceSettings);
                if (settings != null && Marshal.IsComObject(settings)) Marshal.ReleaseComObject(settings);
                if (settingsManager != null && Marshal.IsComObject(settingsManager)) Marshal.ReleaseComObject(settingsManager);
            }
        }

        /// <summary>
        /// Runs the selected blocks in a fixed order: user database, user and group formats, system
        /// database, system formats with their settings, appointments, documents, then the data
        /// databases. A cancel returns at once and leaves everything already copied in place.
        /// </summary>
        public CopyResult StartCopy(Progress ProgressInidcator)
        {
            // The first call passes an empty string; true cancels before anything is copied.
            if (ProgressInidcator(""))
                return CopyResult.Cancel;

            CopyFaults fileCopyFaults = new CopyFaults();
            CopyFaults documentCopyFaults = new CopyFaults();
            CopyFaults deleteDocsFaults = new CopyFaults();

            ArrayList AFilePattern = new ArrayList();
            ArrayList AExclude = new ArrayList();

            //Eventuelle offenes Form benutzen
            Form offenesForm = null;
            // The first open form, if any, owns the message boxes below; it stays null when no
            // form is open.
            if (Application.OpenForms.Count > 0)
                offenesForm = Application.OpenForms[0];

            // Example: with the default mask 63, 63 & 0x01 = 1, so this block runs; each later
            // block tests its own bit the same way.
            if ((CopyItems & (int)CopyItem.UserDB) > 0)
            {//Copy Benutzer.db

                if (ProgressInidcator("Benutzer.db"))
                    return CopyResult.Cancel;

                AFilePattern.Clear();
                AExclude.Clear();
                // CopyFile skips a missing source and records no fault, and it also skips a
                // destination with equal length and UTC write time. A differing destination is
                // first backed up to .bak, falling back to (1).bak and (2).bak, and then
                // overwritten.
                FolderUtil.CopyFile(Path.Combine(_SourceDir.SystemPath, "Benutzer.db"),
                    Path.Combine(DestDir.SystemPath, "Benutzer.db"), 
                    FolderUtil.CopyFileOption.OverwriteCreateBackup);
                FolderUtil.CopyFile(Path.Combine(_SourceDir.SystemPath, "Benutzer.adl"),
                    Path.Combine(DestDir.SystemPath, "Benutzer.adl"), 
                    FolderUtil.CopyFileOption.OverwriteCreateBackup);
            }

            if ((CopyItems & (int)CopyItem.UserFormats) > 0)
            {
                //Copy Benutzer
                if (ProgressInidcator("Benutzer Formate"))
                    return CopyResult.Cancel;
                AFilePattern.Clear();
                AExclude.Clear();
                // xml, xdb and txt files in the user folder and its subfolders replace differing
                // destination files after a backup.
                AFilePattern.Add("*.xml");
                AFilePattern.Add("*.xdb");
                AFilePattern.Add("*.txt");
                FolderUtil.ExtCopy(_SourceDir.UserPath, DestDir.UserPath, fileCopyFaults, AFilePattern, AExclude, 
                    FolderUtil.CopyFileOption.OverwriteCreateBackup, ProgressInidcator);
                AExclude.Clear();
                // Format files use WriteAsNewFileName, so a differing destination file stays and
                // the source version is written beside it under a numbered name.
                AFilePattern.Add("*.fm?");
                AFilePattern.Add("*.fsq");
                AFilePattern.Add("*.xrf");
                FolderUtil.ExtCopy(_SourceDir.UserPath, DestDir.UserPath, fileCopyFaults, AFilePattern, AExclude, 
                    FolderUtil.CopyFileOption.WriteAsNewFileName, ProgressInidcator);

                //Copy Gruppen
                if (ProgressInidcator("Gruppen Formate"))
                    return CopyResult.Cancel;
                AFilePattern.Clear();
                AExclude.Clear();
                AFilePattern.Add("*.xml");
                AFilePattern.Add("*.xdb");
                AFilePattern.Add("*.txt");
                // Group formats follow the same two passes; ExtCopy copies nothing when the group
                // folder is missing in the source.
                FolderUtil.ExtCopy(_SourceDir.GroupPath, DestDir.GroupPath, fileCopyFaults, AFilePattern, AExclude,
                    FolderUtil.CopyFileOption.OverwriteCreateBackup, ProgressInidcator);
                AExclude.Clear();
                AFilePattern.Add("*.fm?");
                AFilePattern.Add("*.fsq");
                AFilePattern.Add("*.xrf");
                FolderUtil.ExtCopy(_SourceDir.GroupPath, DestDir.GroupPath, fileCopyFaults, AFilePattern, AExclude, 
                    FolderUtil.CopyFileOption.WriteAsNewFileName, ProgressInidcator);
            }

            if ((CopyItems & (int)CopyItem.SystemDB) > 0)
            {   // Copy System.db
                if (ProgressInidcator("Auswahllisten"))
                    return CopyResult.Cancel;
                AFilePattern.Clear();
                AExclude.Clear();
                FolderUtil.CopyFile(Path.Combine(_SourceDir.SystemPath, "System.db"),
                    Path.Combine(DestDir.SystemPath, "System.db"), 
                    FolderUtil.CopyFileOption.OverwriteCreateBackup);
                FolderUtil.CopyFile(Path.Combine(_SourceDir.SystemPath, "System.adl"),
                    Path.Combine(DestDir.SystemPath, "System.adl"), 
                    FolderUtil.CopyFileOption.OverwriteCreateBackup);
            }

            if ((CopyItems & (int)CopyItem.SystemFormats) > 0)
            {   //Copy Systemformate
                if (ProgressInidcator("Systemformate"))
                    return CopyResult.Cancel;
                AFilePattern.Clear();
                AExclude.Clear();
                AFilePattern.Add("*.fm?");
                AFilePattern.Add("*.fsq");
                AFilePattern.Add("*.xrf");
                AFilePattern.Add("*.qsd");
                // System format files also get numbered names instead of replacing the
                // destination's files, and subfolders are walked with the same patterns.
                FolderUtil.ExtCopy(_SourceDir.SystemPath, DestDir.SystemPath, fileCopyFaults, AFilePattern, AExclude, 
                    FolderUtil.CopyFileOption.WriteAsNewFileName, ProgressInidcator);

                AFilePattern.Clear();
                AExclude.Clear();
                AFilePattern.Add("*.fdb");
                FolderUtil.ExtCopy(_SourceDir.SystemPath + "\\Vorlagen", DestDir.SystemPath + "\\Vorlagen", fileCopyFaults, AFilePattern, AExclude,
                    FolderUtil.CopyFileOption.WriteAsNewFileName, ProgressInidcator);


                AFilePattern.Clear();
                AExclude.Clear();
                // These named files use plain Overwrite, so a differing destination file is
                // replaced with no backup.
                AFilePattern.Add("Server.ini");
                AFilePattern.Add("MainSubDlg.xml");
                AFilePattern.Add("APAdminCommands.xml");
                FolderUtil.ExtCopy(_SourceDir.SystemPath, DestDir.SystemPath, fileCopyFaults, AFilePattern, AExclude,
                    FolderUtil.CopyFileOption.Overwrite, ProgressInidcator);

                if (ProgressInidcator("Systemformate"))
                    return CopyResult.Cancel;
                AFilePattern.Clear();
                AExclude.Clear();
                FolderUtil.CopyFile(Path.Combine(_SourceDir.SystemPath, "System.db"),
                    Path.Combine(DestDir.SystemPath, "System.db"), 
                    FolderUtil.CopyFileOption.OverwriteCreateBackup);
                FolderUtil.CopyFile(Path.Combine(_SourceDir.SystemPath, "System.adl"),
                    Path.Combine(DestDir.SystemPath, "System.adl"), 
                    FolderUtil.CopyFileOption.OverwriteCreateBackup);

                // Serialmails, NavPane and Reports are optional subfolders; each is copied only
                // when it exists in the source, with a cancel check first.
                string serialMailsDir = Path.Combine(_SourceDir.SystemPath, "Serialmails");
                if (Directory.Exists(serialMailsDir) == true)
                {
                    if (ProgressInidcator("Systemformate"))
                        return CopyResult.Cancel;
                    AFilePattern.Clear();
                    AExclude.Clear();
                    AFilePattern.Add("*.*");
                    FolderUtil.ExtCopy(serialMailsDir, Path.Combine(DestDir.SystemPath, "Serialmails"), fileCopyFaults, AFilePattern, AExclude,
                    FolderUtil.CopyFileOption.OverwriteCreateBackup, ProgressInidcator);
                }

                // Runs whether or not Serialmails exists, after its files are copied; a failure
                // lands in fileCopyFaults.
                UpdateSerialMailerSettings(fileCopyFaults);

                string navBarDir = Path.Combine(_SourceDir.SystemPath, "NavPane");
                if (Directory.Exists(navBarDir) == true)
                {
                    if (ProgressInidcator("Systemformate"))
                        return CopyResult.Cancel;
                    AFilePattern.Clear();
                    AExclude.Clear();
                    AFilePattern.Add("*.*");
                    FolderUtil.ExtCopy(navBarDir, Path.Combine(DestDir.SystemPath, "NavPane"), fileCopyFaults, AFilePattern, AExclude,
                    FolderUtil.CopyFileOption.OverwriteCreateBackup, ProgressInidcator);
                }

                string reportsDir = Path.Combine(_SourceDir.SystemPath, "Reports");
                if (Directory.Exists(reportsDir) == true)
                {
                    if (ProgressInidcator("Systemformate"))
                        return CopyResult.Cancel;
                    AFilePattern.Clear();
                    AExclude.Clear();
                    AFilePattern.Add("*.*");
                    // Reports uses DontOverwrite, so a report already at the destination is kept
                    // even if it differs.
                    FolderUtil.ExtCopy(reportsDir, Path.Combine(DestDir.SystemPath, "Reports"), fileCopyFaults, AFilePattern, AExclude,
                    FolderUtil.CopyFileOption.DontOverwrite, ProgressInidcator);
                }
            }

            if ((CopyItems & (int)CopyItem.TermineMDB) > 0)
            {   //Copy Termine.mdb
                if (ProgressInidcator("Termine"))
                    return CopyResult.Cancel;
                AFilePattern.Clear();
                AExclude.Clear();
                // The appointment database and its .adl file follow the same backup-then-overwrite
                // rule as the other databases.
                FolderUtil.CopyFile(Path.Combine(_SourceDir.SystemPath, "Termine.mdb"),
                    Path.Combine(DestDir.SystemPath, "Termine.mdb"), 
                    FolderUtil.CopyFileOption.OverwriteCreateBackup);
                FolderUtil.CopyFile(Path.Combine(_SourceDir.SystemPath, "Termine.adl"),
                    Path.Combine(DestDir.SystemPath, "Termine.adl"), 
                    FolderUtil.CopyFileOption.OverwriteCreateBackup);
            }

            // Reached only when the Documents bit (0x40) is set, and the default mask leaves it
            // out.
            if ((CopyItems & (int)CopyItem.Documents) > 0)
            {   //Copy Documents
                if (ProgressInidcator("Dokumente"))
                    return CopyResult.Cancel;
                // With document management switched off, the Docman database is not copied at all.
                if (DocManUpgradeInfo != DocumentUpgradeType.DeactivateDocumentManagement)
                { //Copy docman.db
                    AFilePattern.Clear();
                    AExclude.Clear();
                    FolderUtil.CopyFile(Path.Combine(_SourceDir.SystemPath, "Docman.db"),
                        Path.Combine(DestDir.SystemPath, "Docman.db"), 
                        FolderUtil.CopyFileOption.OverwriteCreateBackup);
                    FolderUtil.CopyFile(Path.Combine(_SourceDir.SystemPath, "Docman.adl"),
                        Path.Combine(DestDir.SystemPath, "Docman.adl"), 
                        FolderUtil.CopyFileOption.OverwriteCreateBackup);

                    // When the source system folder holds neither Docman file, both are taken from
                    // the document root. Example: DocumentRootPath "D:\Dok\" is trimmed to
                    // "D:\Dok", giving "D:\Dok\Docman.db".
                    if (!File.Exists(Path.Combine(_SourceDir.SystemPath, "Docman.adl")) &&
                        !File.Exists(Path.Combine(_SourceDir.SystemPath, "Docman.db")))
                    {
                        AFilePattern.Clear();
                        AExclude.Clear();

                        string s;
                        if (!_SourceDir.DocumentRootPath.EndsWith("\\"))
                            s = _SourceDir.DocumentRootPath;
                        else
                            s = _SourceDir.DocumentRootPath.TrimEnd('\\');

                        FolderUtil.CopyFile(Path.Combine(s, "Docman.db"),
                            Path.Combine(DestDir.SystemPath, "Docman.db"),
                            FolderUtil.CopyFileOption.OverwriteCreateBackup);
                        FolderUtil.CopyFile(Path.Combine(s, "Docman.adl"),
                            Path.Combine(DestDir.SystemPath, "Docman.adl"),
                            FolderUtil.CopyFileOption.OverwriteCreateBackup);
                    }
                }

                // Only this option copies documents; LeaveAtSameLocation copies nothing here and
                // relies on RootDir pointing back at the source.
                if (DocManUpgradeInfo == DocumentUpgradeType.CopyToNewLocation)
                {
                    AFilePattern.Clear();
                    AFilePattern.Add("*.*");
                    AExclude.Clear();
                    // A missing source document root copies and deletes nothing, but the settings
                    // are still updated below.
                    if (Directory.Exists(_SourceDir.DocumentRootPath))
                    {
                        // A copy cut short by the callback ends here, before any document is
                        // deleted.
                        if (!FolderUtil.ExtCopy(_SourceDir.DocumentRootPath, DestDir.DocumentRootPath, documentCopyFaults, AFilePattern, AExclude,
                            FolderUtil.CopyFileOption.OverwriteCreateBackup, ProgressInidcator) && documentCopyFaults.Count == 0)
                            return CopyResult.Cancel;
                        // Source documents are deleted only after a copy with no faults, so
                        // originals are kept whenever a document copy failed; in that case the
                        // user is told instead.
                        if (documentCopyFaults.Count == 0)
                        {
                            if (DeleteDocumentsAfterCopy == true)
                                FolderUtil.DeleteAllFiles(_SourceDir.DocumentRootPath, deleteDocsFaults, ProgressInidcator);
                        }
                        else
                        {
                            if (DeleteDocumentsAfterCopy == true)
                                MessageBox.Show(offenesForm, global::UpgradeTo13.Properties.Resources.MSG_DOCUMENTS_COPY_ERROR, Application.ProductName, MessageBoxButtons.OK);
                        }
                    }
                }
                // Runs for every DocManUpgradeInfo value once the Documents bit is set, after the
                // Docman files and documents are in place; its faults join the document faults.
                UpdateDocumentSettings(documentCopyFaults);
            }
            else
            {//Nur die Datei kopieren wenn diese nicht vorhanden ist
                // Without the Documents bit, Docman.adl is copied only when the destination lacks
                // it, so an existing destination file is left alone.
                if (!File.Exists(Path.Combine(DestDir.SystemPath, "Docman.adl")))
                    FolderUtil.CopyFile(Path.Combine(_SourceDir.SystemPath, "Docman.adl"),
                        Path.Combine(DestDir.SystemPath, "Docman.adl"), 
                        FolderUtil.CopyFileOption.OverwriteCreateBackup);
            }

            // Runs regardless of CopyItems and without a cancel check. Example:
            // "C:\Alt\Daten\Kunden.adr" has DirectoryName "C:\Alt\Daten" (12 characters), so
            // "\Kunden.adr" is appended to DestDir.DataPath. A differing existing file stays, and
            // the copy gets a numbered name.
            foreach (FileInfo fi in Databases)
            {//Copy Databases
                string sourceFile = fi.FullName;
                string destFile = DestDir.DataPath + sourceFile.Substring(fi.DirectoryName.Length);
                FolderUtil.CopyFile(sourceFile, destFile, FolderUtil.CopyFileOption.WriteAsNewFileName);
            }

            // A fault in any of the three lists turns the whole run into Error, even when most
            // files were copied.
            if(fileCopyFaults.Count > 0 || documentCopyFaults.Count > 0 || deleteDocsFaults.Count > 0)
            {
                List<string> copyErrors = new List<string>();
                
                // Each fault is logged with its source path and message before any dialog appears,
                // so the log that ShowProtocol opens holds the full list.
                foreach (CopyFault fault in fileCopyFaults)
                {
                    log.Error("Beim Kopieren der folgenden Datei ist ein Fehler aufgetreten: " + fault.Source);
                    log.Error("Fehlermeldung: " + fault.Error);
                    log.Error("==============================================================");
                }
                if (fileCopyFaults.Count > 0)
                    copyErrors.Add(global::UpgradeTo13.Properties.Resources.MSG_COPY_ERRORS);

                foreach (CopyFault fault in documentCopyFaults)
                {
                    log.Error("Beim Kopieren der folgenden Datei ist ein Fehler aufgetreten: " + fault.Source);
                    log.Error("Fehlermeldung: " + fault.Error);
                    log.Error("==============================================================");
                }
                // File and document faults share one message, which is shown at most once.
                if (documentCopyFaults.Count > 0 && !copyErrors.Contains(global::UpgradeTo13.Properties.Resources.MSG_COPY_ERRORS))
                    copyErrors.Add(global::UpgradeTo13.Properties.Resources.MSG_COPY_ERRORS);
                
                foreach (CopyFault fault in deleteDocsFaults)
                {
                    log.Error("Beim Löschen der ursprünglichen Dokumente trat ein Fehler auf: " + fault.Source);
                    log.Error("Fehlermeldung: " + fault.Error);
                    log.Error("==============================================================");
                }
                // Deletion faults get their own message.
                if (deleteDocsFaults.Count > 0)
                    copyErrors.Add(global::UpgradeTo13.Properties.Resources.DELETION_ERROR);

                // Messages are shown modally, one after another, before the log opens.
                foreach (string errorMessage in copyErrors)
                {
                    MessageBox.Show(offenesForm, errorMessage, Application.ProductName, MessageBoxButtons.OK);
                }

                ShowProtocol();

                // Error is returned without the final progress call that the success path makes.
                return CopyResult.Error;
            }
            else
            {
                // A last call with an empty string; a true return here reports Cancel even though
                // all copying is done.
                if (ProgressInidcator(""))
                    return CopyResult.Cancel;
                return CopyResult.OK;
            }
        }

        /// <summary>
        /// Opens the log4net file appender's log in Notepad so the user can read the logged faults.
        /// The appender is matched by the name FILEAPPENDER in any letter case. If none matches, or
        /// the match isn't a FileAppender, nothing opens. Errors are logged and not passed back to
        /// StartCopy.
        /// </summary>
        private void ShowProtocol()
        {
            try
            {
                Process p = new Process();
                IAppender[] appenders = log.Logger.Repository.GetAppenders();
                IAppender ret = null;
                try
                {
                    foreach (IAppender appender in appenders)
                    {
                        if (appender.Name.ToUpper() == "FILEAPPENDER")
                        {
                            ret = appender;
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception while scanning, for example from an appender with a null Name,
                    // ends the method after logging.
                    log.Error("Protokoll konnte nicht angezeigt werden, kein Appender gefunden", ex);
                    return;
                }
                if (ret != null && ret is FileAppender)
                {
                    FileAppender fileAppender = ret as FileAppender;
                    if (fileAppender != null)
                    {
                        // Notepad is started without the shell and with its output redirected, and
                        // the method does not wait for it.
                        p.StartInfo.FileName = "Notepad.exe";
                        p.StartInfo.Arguments = fileAppender.File;
                        p.StartInfo.UseShellExecute = false;
                        p.StartInfo.RedirectStandardOutput = true;
                        p.StartInfo.RedirectStandardError = true;
                        p.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Fehler beim Versuch das Protokoll anzuzeigen", ex);
            }

        }
    }
}
