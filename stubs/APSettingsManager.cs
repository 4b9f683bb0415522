// Platzhalter für den Einstellungs-Manager des Host-Programms (COM-Server APSettingsManagerModuleLib),
// der hier nicht zu haben ist. Er hält die Einstellungen in einer schlichten XML-Datei (winplus.xdb,
// globalsettings.xdb): ein <Node Name="..."> für jeden Teil eines Knotenpfads wie
// "System:Settings:DocMan", darin die Werte als <Value Name="...">Text</Value>.
using System;
using System.IO;
using System.Xml;

namespace APSettingsManagerModuleLib
{
    public interface IAPSettingsManager
    {
        // Die Aufrufer übergeben für flag immer false; der Platzhalter wertet es nicht aus.
        IAPSettings OpenXDBFileBasedSettings(string path, bool flag);
        IAPSettings OpenFileBasedSettings(string path);
    }

    public interface IAPSettings
    {
        // Ein fehlender Knoten ergibt null, außer create ist true; flag wird nicht ausgewertet.
        IAPSettingsNode OpenNode(string name, bool flag, bool create);
        void Save();
    }

    public interface IAPSettingsNode
    {
        bool GetBool(string name);
        string GetString(string name);
        void SetBool(string name, bool value);
        void SetString(string name, string value);
        void CopyNode(IAPSettingsNode source, IAPSettingsNode dest, bool recursive);
    }

    public class APSettingsManagerClass : IAPSettingsManager
    {
        public IAPSettings OpenXDBFileBasedSettings(string path, bool flag)
        {
            return new APSettings(path);
        }

        public IAPSettings OpenFileBasedSettings(string path)
        {
            return new APSettings(path);
        }
    }

    class APSettings : IAPSettings
    {
        private readonly string path;
        private readonly XmlDocument doc = new XmlDocument();

        public APSettings(string path)
        {
            this.path = path;
            doc.LoadXml(File.ReadAllText(path));
        }

        public IAPSettingsNode OpenNode(string name, bool flag, bool create)
        {
            XmlElement element = doc.DocumentElement;
            foreach (string part in name.Split(':'))
            {
                element = APSettingsNode.Find(element, "Node", part, create);
                if (element == null)
                    return null;
            }
            return new APSettingsNode(element);
        }

        public void Save()
        {
            using (StreamWriter writer = new StreamWriter(path))
                doc.Save(writer);
        }
    }

    class APSettingsNode : IAPSettingsNode
    {
        private readonly XmlElement element;

        public APSettingsNode(XmlElement element)
        {
            this.element = element;
        }

        /// <summary>
        /// Sucht das Kind-Element der Art (Node oder Value) mit dem Namen; legt es mit create an.
        /// </summary>
        internal static XmlElement Find(XmlElement parent, string kind, string name, bool create)
        {
            foreach (XmlNode child in parent.ChildNodes)
                if (child is XmlElement e && e.Name == kind && e.GetAttribute("Name") == name)
                    return e;
            if (!create)
                return null;
            XmlElement added = parent.OwnerDocument.CreateElement(kind);
            added.SetAttribute("Name", name);
            return (XmlElement)parent.AppendChild(added);
        }

        public bool GetBool(string name)
        {
            return bool.Parse(GetString(name));
        }

        public string GetString(string name)
        {
            XmlElement value = Find(element, "Value", name, false);
            if (value == null)
                throw new ArgumentException("Wert nicht vorhanden: " + name);
            return value.InnerText;
        }

        public void SetBool(string name, bool value)
        {
            SetString(name, value.ToString());
        }

        public void SetString(string name, string value)
        {
            Find(element, "Value", name, true).InnerText = value;
        }

        /// <summary>
        /// Übernimmt die Werte von source nach dest, mit recursive auch die Knoten darunter.
        /// </summary>
        public void CopyNode(IAPSettingsNode source, IAPSettingsNode dest, bool recursive)
        {
            XmlElement to = ((APSettingsNode)dest).element;
            foreach (XmlNode child in ((APSettingsNode)source).element.ChildNodes)
            {
                if (!(child is XmlElement e) || (e.Name == "Node" && !recursive))
                    continue;
                XmlElement old = Find(to, e.Name, e.GetAttribute("Name"), false);
                if (old != null)
                    to.RemoveChild(old);
                to.AppendChild(to.OwnerDocument.ImportNode(e, true));
            }
        }
    }
}
