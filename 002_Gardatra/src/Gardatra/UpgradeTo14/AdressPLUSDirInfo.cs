using System;
using System.Windows.Forms;
using UpgradeTo13.Properties;
using Gardatra.APUtil;
using aejw.Ini;
using System.Runtime.InteropServices;

namespace Gardatra.UpgradeTo14
{
    /// <summary>
    /// Collects the program's folder layout; on failure the folder fields are reset to empty
    /// strings.
    /// </summary>
    public class AdressPLUSDirInfo
    {
        public enum APPathType {
            SystemPath,
            ProgramPath
        }
        /// <summary>
        /// Der Ordner, in dem das Programm liegt
        /// </summary>
        public string ProgrammPath = "";
       
        /// <summary>
        /// Der Ordner, in dem die txd- und dic-Dateien des Programs liegen
        /// </summary>
        public string SystemPath = "";
       
        /// <summary>
        /// Der Ordner, in dem die xdb-Datei(en) der User liegen
        /// </summary>
        public string UserPath = "";

        /// <summary>
        /// Der Ordner, in dem die xdb-Datei(en) der Gruppen liegen
        /// </summary>
        public string GroupPath = "";
        
        /// <summary>
        /// Der Ordner, in dem die mdb-Datei(en) liegen
        /// </summary>
        public string DataPath = "";
        
        public bool DocumentManagementActive = false;
       
        /// <summary>
        /// Der Ordner, in dem die Dokumente abgelegt werden
        /// </summary>
        public string DocumentRootPath = "";

        #region [Konstruktoren und Initialisierung]
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="CLSID">Registry-ID (Klassendefinition) der Datenbank-Engine</param>
        /// <remarks>Die Daten müssen aus der APP-Datei des Programms gelesen werden</remarks>
        public AdressPLUSDirInfo(string CLSID, bool ChoosePath)
        {
            string apPath = "";
            try
            {
                // The default value of LocalServer32 holds the path of the registered executable.
                apPath = RegUtils.ReadValue(RegistryRootKeys.HKEY_CLASSES_ROOT, @"CLSID\" + CLSID + @"\LocalServer32", "", "") as string;
                if (apPath.Length == 0)   // if not found in registry, let the user choose the program
                   {
                        // Without ChoosePath an empty path reaches ReadPathFromIni, which clears
                        // all folders.
                        if (ChoosePath) 
                        {
                            OpenFileDialog fdlg = new OpenFileDialog();
                            fdlg.FileName = "AdressPLUS.exe";
                            fdlg.Filter = "gardatra (AdressPLUS.exe)|AdressPLUS.exe";
                            fdlg.Title = Resources.CHOOSE_GARDATRA_SOURCE_PATH;

                            // Cancelling returns with all folders still at their empty initial
                            // values and shows no message.
                            if (fdlg.ShowDialog() == DialogResult.OK)
                            {
                                apPath = fdlg.FileName;
                            }
                            else { return; }
                         }
                 }
                 ReadPathFromIni(apPath, APPathType.ProgramPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Resources.ERROR_READING_FOLDER_STRUCTURE + apPath + "\r\n\r\n" + ex.Message);
                // DocumentRootPath and DocumentManagementActive keep whatever was read before the
                // failure.
                GroupPath = ProgrammPath = SystemPath = UserPath = DataPath = "";
            }
        }
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="path">Pfad, aus dem die Daten ermittelt werden</param>
        /// <param name="pathType">Soll der Pfad zum Betriebssystem genommen werden (sonst zu den Programmen)</param>
        /// <remarks>Die Daten müssen aus der APP-Datei des Programms gelesen werden</remarks>
        public AdressPLUSDirInfo(string path, APPathType pathType)
        {
            try
            {
                ReadPathFromIni(path, pathType);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Resources.ERROR_READING_FOLDER_STRUCTURE + path + "\r\n\r\n" + ex.Message);
                GroupPath = ProgrammPath = SystemPath = UserPath = DataPath = "";            
            }
        }
        #endregion

        #region Einlesen der Pfade
        /// <summary>
        /// Ermittelt die Ordnernamen aus dem als Parameter angegebenen Ordner
        /// </summary>
        /// <param name="apPath">AdressPLUS-Pfad (System, Programm aus Registry oder per Auswahl)</param>
        /// <param name="pathType">Pfad zum Betriebssystem oder zum AP-Programm</param>
        /// <remarks>Die Daten müssen aus der APP-Datei des Programms gelesen werden</remarks>
        private void ReadPathFromIni(string apPath, APPathType pathType) 
        {            
            // Empty or null input clears the folders without touching the current directory.
            if (string.IsNullOrEmpty(apPath))
            {
                GroupPath = ProgrammPath = SystemPath = UserPath = DataPath = "";
                return;
            }
            
                // The current directory is process-wide, so it is saved here and restored at the
                // end, also after a failure.
                string oldCurrPath = System.IO.Directory.GetCurrentDirectory();
            try
            {
                
                if (pathType == APPathType.ProgramPath)
                {
                    // trim *.exe
                    apPath = apPath.Substring(0, apPath.LastIndexOf(@"\"));
                    // Sys-Path may be relative to the program folder, which is why the current
                    // directory is set there before Sys-Path is applied.
                    cIni appIni = new cIni(apPath + "\\winplus.sys");
                    string sysPath = appIni.ReadValue("gardatra Adress PLUS", "Sys-Path", "");

                    // Order matters: e.g. program folder C:\AP\Programm with Sys-Path "..\System"
                    // resolves to SystemPath C:\AP\System.
                    System.IO.Directory.SetCurrentDirectory(apPath);
                    ProgrammPath = System.IO.Directory.GetCurrentDirectory();
                    System.IO.Directory.SetCurrentDirectory(sysPath);
                    SystemPath = System.IO.Directory.GetCurrentDirectory();
                }
                else
                {
                    System.IO.Directory.SetCurrentDirectory(apPath);
                    // Here the given path is stored as passed, not normalised through
                    // GetCurrentDirectory.
                    SystemPath = apPath;
                }
                
                // The root is the parent of the system folder, e.g. C:\AP\System gives C:\AP,
                // C:\AP\Gruppen, C:\AP\Benutzer and C:\AP\Daten.
                System.IO.Directory.SetCurrentDirectory("..");
                string rootPath = System.IO.Directory.GetCurrentDirectory();

                GroupPath = rootPath + "\\Gruppen";
                UserPath = rootPath + "\\Benutzer";
                DataPath = rootPath + "\\Daten";

                APSettingsManagerModuleLib.IAPSettingsManager mgr = null;
                APSettingsManagerModuleLib.IAPSettings apSetting = null;
                APSettingsManagerModuleLib.IAPSettingsNode node = null;
                // Any failure in the settings store keeps the folder defaults derived above.
                try
                {
                    mgr = new APSettingsManagerModuleLib.APSettingsManagerClass();
                    string globalEinstellungen = SystemPath + "\\globalsettings.xdb";
                    string systemEinstellungen = SystemPath + "\\winplus.xdb";
                    // globalsettings.xdb takes precedence; winplus.xdb is used only when it is
                    // absent.
                    if (System.IO.File.Exists(globalEinstellungen))
                    {
                        apSetting = mgr.OpenFileBasedSettings(globalEinstellungen);
                    }
                    else
                    {
                        apSetting = mgr.OpenXDBFileBasedSettings(systemEinstellungen, false);
                    }

                    node = apSetting.OpenNode("System:Settings", true, false);
                    if (node != null)
                    {
                        try
                        {
                           // SystemDataPath replaces the Daten default only when UseCurrentPath is
                           // false; a failing read keeps the default.
                           if(!node.GetBool("UseCurrentPath"))
                             {
                                // Wenn es der Systempfag ist und nicht die aktuelle Datenbank, so ist der Daten-Pfad aus der Systemdatei AdressPLUS.xdb
                                string dataPath = node.GetString("SystemDataPath");
                                if (!string.IsNullOrEmpty(dataPath))
                                {
                                    // Trailing backslashes are removed so DataPath matches the
                                    // other folders, e.g. "D:\Daten\" becomes "D:\Daten".
                                    DataPath = dataPath.TrimEnd('\\');
                                }
                             }
                        }
                        catch (Exception) { }
                    }

                    if (node != null && Marshal.IsComObject(node))
                        Marshal.ReleaseComObject(node);
                    node = apSetting.OpenNode("System:Settings:DocMan", true, false);
                    if (node != null)
                    {
                        string docMgmtDir = node.GetString("RootDir");
                           
                        // An empty RootDir keeps the previous DocumentRootPath.
                        if (!string.IsNullOrEmpty(docMgmtDir))
                        {
                            DocumentRootPath = docMgmtDir;
                        }
                        try
                        {
                            // A missing or unreadable flag counts as inactive.
                            DocumentManagementActive = node.GetBool("Aktiviert");
                        }
                        catch(Exception)
                        {
                            DocumentManagementActive = false;
                        }
                        
                     }
                }
                catch (Exception) { }
                finally
                {
                    // COM objects are released in the reverse order of their creation.
                    if (node != null && Marshal.IsComObject(node))
                        Marshal.ReleaseComObject(node);
                    if (apSetting != null && Marshal.IsComObject(apSetting))
                        Marshal.ReleaseComObject(apSetting);
                    if (mgr != null && Marshal.IsComObject(mgr))
                        Marshal.ReleaseComObject(mgr);
                }
            }
            finally
            {
                // Pfad zurück auf ursprünglichen setzen.
                System.IO.Directory.SetCurrentDirectory(oldCurrPath);
            }
        }

        #endregion

    }
}
