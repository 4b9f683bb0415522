/*
 * Wizard page that lists by name the database files CopyInfo found in the source installation, all
 * ticked at first. Leaving the page removes the unticked ones from CopyInfo.Databases, so the copy
 * skips them.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Gardatra.Windows.Forms;

namespace Gardatra.UpgradeTo14
{
    /// <summary>
    /// Auswahl der Datenbanken der Quellinstallation, die übernommen werden.
    /// </summary>
    public class PageDatabases : WizardPage
    {
        private CheckedListBox m_databases;

        public PageDatabases()
        {
            Label caption = new Label();
            caption.Text = "Folgende Datenbanken werden übernommen:";
            caption.Bounds = new Rectangle(20, 10, 480, 18);
            m_databases = new CheckedListBox();
            m_databases.Name = "m_databases";
            m_databases.CheckOnClick = true;
            m_databases.Bounds = new Rectangle(20, 32, 480, 320);
            Controls.AddRange(new Control[] { caption, m_databases });
        }

        private CopyInfo Info
        {
            get { return ((SheetUpgrade)FindForm()).ci; }
        }

        public override void OnSetActive()
        {
            // Rebuilt on every activation, so list index i always matches Databases entry i.
            m_databases.Items.Clear();
            foreach (FileInfo fi in Info.Databases)
                m_databases.Items.Add(fi.Name, true);
        }

        /// <summary>
        /// Nimmt die nicht angehakten Datenbanken aus CopyInfo.Databases heraus.
        /// </summary>
        public override bool OnWizardNext()
        {
            // Walks backwards so that removing an entry does not shift the indexes still to be
            // checked; for example, with three entries and the first one unticked, index 0 is
            // removed last.
            for (int i = m_databases.Items.Count - 1; i >= 0; i--)
                if (!m_databases.GetItemChecked(i))
                    Info.Databases.RemoveAt(i);
            return true;
        }
    }
}
