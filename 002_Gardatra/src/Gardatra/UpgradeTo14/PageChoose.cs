/*
 * Wizard page where the user picks the old and new installation by their system folders, the parts
 * to copy and how documents are handled. These choices are exchanged with the CopyInfo held by the
 * surrounding SheetUpgrade. OnSetActive loads the check boxes and radio buttons from that
 * CopyInfo, and OnWizardNext checks the folders and writes every choice back only when all checks
 * pass. Check boxes and radio buttons are built in loops from parallel static arrays, so their
 * order is what ties each control to a CopyItem flag or a DocumentUpgradeType value.
 */
using System.Drawing;
using System.Windows.Forms;
using Gardatra.Windows.Forms;
using UpgradeTo13.Properties;

namespace Gardatra.UpgradeTo14
{
    /// <summary>
    /// Auswahl der Quell- und Zielinstallation (jeweils deren Systemordner), der Kopierschritte
    /// und der Behandlung der Dokumente.
    /// </summary>
    public class PageChoose : WizardPage
    {
        private TextBox m_sourcePath;
        private TextBox m_targetPath;
        private TextBox m_documentRoot;
        private CheckBox m_deleteDocuments;
        /// <summary>
        /// Same length as items and itemTexts; box i stands for items[i].
        /// </summary>
        private readonly CheckBox[] m_items = new CheckBox[6];
        /// <summary>
        /// Index i stands for DocumentUpgradeType value i, which OnSetActive and OnWizardNext both
        /// rely on.
        /// </summary>
        private readonly RadioButton[] m_documentTypes = new RadioButton[3];

        /// <summary>
        /// Entry i of items, itemTexts and m_items belong together, so reordering one array without
        /// the others mislabels a box.
        /// </summary>
        private static readonly CopyInfo.CopyItem[] items = {
            CopyInfo.CopyItem.UserDB, CopyInfo.CopyItem.UserFormats, CopyInfo.CopyItem.SystemDB,
            CopyInfo.CopyItem.SystemFormats, CopyInfo.CopyItem.TermineMDB, CopyInfo.CopyItem.Documents };
        private static readonly string[] itemTexts = {
            "Benutzerdatenbank", "Benutzer- und Gruppenformate", "Auswahllisten",
            "Systemformate", "Termine", "Dokumente" };
        /// <summary>
        /// Order must follow the DocumentUpgradeType values, since each radio button's index is
        /// cast to that enum.
        /// </summary>
        private static readonly string[] documentTypeTexts = {
            "Dokumente am bisherigen Ort lassen", "Dokumente an einen neuen Ort kopieren",
            "Dokumentenverwaltung abschalten" };

        public PageChoose()
        {
            m_sourcePath = AddPath("Bisherige Installation (Systemordner):", "m_sourcePath", 10, Resources.CHOOSE_GARDATRA_SOURCE_PATH);
            m_targetPath = AddPath("Neue Installation (Systemordner):", "m_targetPath", 60, Resources.CHOOSE_TARGET_PATH);
            for (int i = 0; i < m_items.Length; i++)
            {
                m_items[i] = new CheckBox();
                m_items[i].Name = "m_item" + items[i];
                m_items[i].Text = itemTexts[i];
                // Two columns 240 pixels apart and rows 25 pixels apart: for i = 3 the box goes to
                // x 260, y 140.
                m_items[i].Bounds = new Rectangle(20 + (i % 2) * 240, 115 + (i / 2) * 25, 240, 22);
                Controls.Add(m_items[i]);
            }
            for (int i = 0; i < m_documentTypes.Length; i++)
            {
                m_documentTypes[i] = new RadioButton();
                m_documentTypes[i].Name = "m_documentType" + (CopyInfo.DocumentUpgradeType)i;
                m_documentTypes[i].Text = documentTypeTexts[i];
                m_documentTypes[i].Bounds = new Rectangle(20, 195 + i * 22, 480, 22);
                Controls.Add(m_documentTypes[i]);
            }
            m_documentRoot = AddPath("Neuer Ordner der Dokumente:", "m_documentRoot", 265, Resources.CHOOSE_NEW_DOCUMENT_ROOT);
            m_deleteDocuments = new CheckBox();
            m_deleteDocuments.Name = "m_deleteDocuments";
            m_deleteDocuments.Text = "Ursprüngliche Dokumente nach dem Kopieren löschen";
            m_deleteDocuments.Bounds = new Rectangle(20, 315, 480, 22);
            Controls.Add(m_deleteDocuments);
        }

        /// <summary>
        /// Legt Beschriftung, Textfeld und Schaltfläche zum Durchsuchen an.
        /// </summary>
        private TextBox AddPath(string label, string name, int top, string description)
        {
            Label caption = new Label();
            caption.Text = label;
            caption.Bounds = new Rectangle(20, top, 480, 18);
            TextBox path = new TextBox();
            path.Name = name;
            path.Bounds = new Rectangle(20, top + 20, 390, 22);
            Button browse = new Button();
            browse.Text = "Durchsuchen...";
            browse.Bounds = new Rectangle(415, top + 19, 90, 24);
            // The handler captures this call's text box, so each browse button fills only its own
            // field, and the dialog opens at the folder already typed.
            browse.Click += delegate
            {
                FolderBrowserDialog dlg = new FolderBrowserDialog();
                dlg.Description = description;
                dlg.SelectedPath = path.Text;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    path.Text = dlg.SelectedPath;
            };
            Controls.AddRange(new Control[] { caption, path, browse });
            return path;
        }

        private CopyInfo Info
        {
            // Works only while the page sits on a SheetUpgrade; PageDatabases reads the same ci
            // field, so both pages share one CopyInfo.
            get { return ((SheetUpgrade)FindForm()).ci; }
        }

        public override void OnSetActive()
        {
            for (int i = 0; i < items.Length; i++)
                m_items[i].Checked = (Info.CopyItems & (int)items[i]) != 0;
            // Only the stored choice is set; the other radio buttons in the group are cleared by
            // their automatic check behaviour.
            m_documentTypes[(int)Info.DocManUpgradeInfo].Checked = true;
            m_deleteDocuments.Checked = Info.DeleteDocumentsAfterCopy;
        }

        public override bool OnWizardNext()
        {
            AdressPLUSDirInfo source = new AdressPLUSDirInfo(m_sourcePath.Text, AdressPLUSDirInfo.APPathType.SystemPath);
            // An empty SystemPath means no installation was recognised at that folder, so the page
            // refuses to go on.
            if (source.SystemPath.Length == 0)
                return Refuse(Resources.MSG_NO_GARDATRA2010_FOUND);
            if (m_targetPath.Text.Length == 0)
                return Refuse(Resources.MSG_CHOOSE_DEST_PATH);
            AdressPLUSDirInfo target = new AdressPLUSDirInfo(m_targetPath.Text, AdressPLUSDirInfo.APPathType.SystemPath);
            if (target.SystemPath.Length == 0)
                return Refuse(Resources.MSG_WRONGTARGET_PATH);
            // The comparison ignores case, so the same folder typed in other letter case still
            // counts as identical.
            if (string.Compare(source.SystemPath, target.SystemPath, true) == 0)
                return Refuse(Resources.MSG_SOURCE_MATCHES_TARGET);

            // Reached only after every check passed, so a refused Next leaves the CopyInfo as it
            // was.
            CopyInfo ci = Info;
            ci.SetSourceDir(source);
            ci.DestDir = target;
            for (int i = 0; i < items.Length; i++)
            {
                // Each listed flag is set or cleared on its own; bits of CopyItems not named in
                // items keep their value.
                if (m_items[i].Checked)
                    ci.CopyItems |= (int)items[i];
                else
                    ci.CopyItems &= ~(int)items[i];
            }
            // If no radio button is checked, the stored choice stays as it was.
            for (int i = 0; i < m_documentTypes.Length; i++)
                if (m_documentTypes[i].Checked)
                    ci.DocManUpgradeInfo = (CopyInfo.DocumentUpgradeType)i;
            ci.DeleteDocumentsAfterCopy = m_deleteDocuments.Checked;
            // An empty field leaves whatever document root the target object already holds.
            if (m_documentRoot.Text.Length > 0)
                ci.DestDir.DocumentRootPath = m_documentRoot.Text;
            return true;
        }

        private bool Refuse(string message)
        {
            // Shows the reason and returns false, which keeps the wizard on this page.
            MessageBox.Show(this, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return false;
        }
    }
}
