using System;
using System.Text;
using System.Threading;
using System.Reflection;
using Microsoft.Win32;
using System.Globalization;
using System.Runtime.InteropServices;


namespace Gardatra.Resource
{
    /// <summary>
    /// Diese Klasse wrapped eine Ressourcedatei
    /// </summary>
    internal class Res
    {
        #region private Member

        private static System.Resources.ResourceManager rm;
        private static Res _exemplar = null;

        #region Kernell32 Import

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern int GetUserDefaultLCID();

        #endregion
        #endregion

        /// <summary>
        /// Builds the resource manager once; any exception is swallowed, so rm stays null and Load
        /// then returns the "ERR:" text.
        /// </summary>
        private Res()
        {
            try
            {
                // The resource base name follows the assembly name, e.g. an assembly named Foo
                // reads "Foo.Properties.Strings".
                string AppName = Assembly.GetExecutingAssembly().GetName().Name; // Name der ausführenden Komponente gibt den Namespace vor.
                string ResName = String.Format("{0}.Properties.Strings", AppName);

                // The constructor does not check that the resources exist; a missing resource set
                // only fails later in GetString.
                rm = new System.Resources.ResourceManager(ResName, Assembly.GetExecutingAssembly());
            }
            catch (Exception) 
            {
             //NIX
            }
        }


        #region public-Members
        /// <summary>
        /// Liefert den ResorceManager, mit dem weitere Strings abgerufen werden können
        /// </summary>
        public static System.Resources.ResourceManager InternResourceManager
        {
            get
            {
                // Locking on the type keeps concurrent first calls through this property from
                // creating two instances.
                lock (typeof(Res))
                {
                    if (_exemplar == null)
                    {
                        _exemplar = Res.Exemplar();
                    }
                }
                // Can be null when the constructor failed.
                return rm;
            }
        }

        private static Res Exemplar()
        {
            if (_exemplar == null)
            {
                _exemplar = new Res();
            }
            return _exemplar;
        }

        /// <summary>
        /// Lädt eine Ressource nach
        /// </summary>
        /// <param name="res">Name der Ressource</param>
        /// <returns>Zeichenkette der Resssource</returns>
        public static string Load(string res)
        {
            try
            {
                Res.Exemplar();
                // A name missing from the resources returns null, not the "ERR:" text; only
                // exceptions produce that.
                return rm.GetString(res);
            }
            catch (Exception) 
            {
                return "ERR:"+res;
            }
        }


        /// <summary>
        /// Liest das aktuelle resources-Verzeichnis ein und setzt denn Thread.Sprache
        /// Im Registy kann die Sprache passend zum Betriebssystem gesetzt werden, in den Planungsunterlagens steht online das es unter:
        /// HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\gardatra setzen
        /// Eintrag: Language
        /// beim ersten Aufruf setzt diese Methode automatisch die additionalen Präferenzen des Threads
        /// aus dem Registry ein.
        /// </summary>
        public static string InitLanguage()
        {

            try
            {
                string sprache = "";

                object reglcid;
                try
                {
                    reglcid = ReadValue(Registry.CurrentUser, "Software\\\\gardatra", "Language", null);
                    if (reglcid != null) sprache = reglcid.ToString();

                }catch{}
                 // The current user's value wins; the machine value is read only when the user
                 // value is absent or empty.
                 if(sprache == "")
                 {
                      try
                        {
                            reglcid = ReadValue(Registry.LocalMachine, "Software\\\\gardatra", "Language", null);
                            if (reglcid != null) sprache = reglcid.ToString();
                        }catch{}	
                 }

                // Sonderbehandlung! (in caller oder zur Kompilierzeit die Zielsprache einfügen)

                string exepath = System.Windows.Forms.Application.StartupPath;

                // A Resources\Custom folder next to the executable overrides any registry setting.
                if (System.IO.Directory.Exists(exepath + "\\Resources\\Custom"))
                {
                    //luxemburg
                    if (System.IO.Directory.Exists(exepath + "\\de-lu"))
                    {
                        sprache = "de-LU";
                    }
                    else
                    {
                        sprache = "de-LI";
                    }
                }
                else
                {
                    // Only these three numeric identifiers are mapped to culture names; any other
                    // value is used as a culture name as it stands.
                    if (sprache == "1033")
                    {
                        sprache = "en-US";
                    }
                    else
                    {
                        if (sprache == "1036")
                        {
                            sprache = "fr-FR";
                        }
                        else
                        {
                            if (sprache == "1045")
                            {
                                sprache = "pl-PL";
                            }
                        }
                    }
                }
                // An empty value leaves the thread's UI culture unchanged.
                if (sprache.Length > 0)
                {
                    Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(sprache);
                }

                return sprache;
            }
            catch (Exception)
            {
                // An unknown culture name makes CultureInfo throw, so the caller gets an empty
                // string and the culture is not changed.
                return "";
            }

        }

       

        /// <summary>
        /// Liest einen Wert aus
        /// </summary>
        /// <param name="rootKey">Root-Key, z.B. Registry.CurrentUser</param>
        /// <param name="keyPath">Schlüsselpfad im Root-Key</param>
        /// <param name="valueName">Wertname</param>
        /// <param name="defaultValue">Standardwert, wenn Wert nicht vorhanden</param>
        /// <returns>Wert</returns>
        public static object ReadValue(RegistryKey rootKey,
                                       string keyPath,
                                       string valueName,
                                       object defaultValue)
        {
            RegistryKey key = rootKey.OpenSubKey(keyPath);
            object value = null;
            // A missing key and a missing value both yield defaultValue.
            if (key != null)
            {
                value = key.GetValue(valueName);
                key.Close();
            }

            // Wenn Wert nicht vorhanden ist, Standardwert zurückgeben:
            if (value == null)
                value = defaultValue;

            return value;
        }


    #endregion



    }

}
