// Platzhalter für aejw.Ini.cIni, die INI-Hülle, die aus keinem Paketverzeichnis zu haben ist.
// Das Lesen übernimmt das NuGet-Paket ini-parser-netstandard.
using IniParser;

namespace aejw.Ini
{
    public class cIni
    {
        private readonly string path;

        public cIni(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Liest einen Wert; fehlen Abschnitt oder Schlüssel, kommt der Standardwert zurück.
        /// </summary>
        public string ReadValue(string section, string key, string defaultValue)
        {
            var keys = new FileIniDataParser().ReadFile(path)[section];
            string value = keys == null ? null : keys[key];
            return value ?? defaultValue;
        }
    }
}
