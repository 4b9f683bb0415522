using UpgradeTo13.Properties;
using Gardatra.Windows.Forms;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Gardatra.UpgradeTo14
{
    public class SheetUpgrade : WizardForm
    {
        public bool JumpDocumentsPage;

        public CopyInfo ci = new CopyInfo();
        private Container components;

        public SheetUpgrade()
        {
            this.InitializeComponent();
            base.Controls.AddRange(new Control[] { new PageWelcome(), new PageChoose(), new PageDatabases() });
            base.m_cancelButton.Text = Resources.CANCELBUTTON;
            base.m_backButton.Text = Resources.BACKBUTTON;
            base.m_nextButton.Text = Resources.NEXTBUTTON;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SheetUpgrade));
            base.SuspendLayout();
            resources.ApplyResources(base.m_backButton, "m_backButton");
            resources.ApplyResources(base.m_nextButton, "m_nextButton");
            resources.ApplyResources(base.m_cancelButton, "m_cancelButton");
            base.m_cancelButton.Click += new EventHandler(this.m_cancelButton_Click);
            resources.ApplyResources(base.m_finishButton, "m_finishButton");
            resources.ApplyResources(base.m_separator, "m_separator");
            resources.ApplyResources(this, "$this");
            base.Name = "SheetUpgrade";
            base.ResumeLayout(false);
        }

        [STAThread]
        private static void Main()
        {
            Gardatra.Resource.Res.InitLanguage();
            Application.EnableVisualStyles();
            Application.DoEvents();
            SheetUpgrade upgrade = new SheetUpgrade();
            upgrade.ShowDialog();
            if (upgrade.DialogResult == DialogResult.OK)
            {
                DlgProgress progress = new DlgProgress();
                progress.Show();
                CopyInfo.CopyResult result = upgrade.ci.StartCopy(new CopyInfo.Progress(progress.SetText));
                progress.Close();
                if (result == CopyInfo.CopyResult.Cancel)
                {
                    MessageBox.Show(Resources.MSG_PROGRESS_CANCEL, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else if (result == CopyInfo.CopyResult.OK)
                {
                    MessageBox.Show(Resources.MSG_RPOGRESS_SUCCESS, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            Application.DoEvents();
            Gardatra.APUtil.APModules.DoShutDown();
        }

        private void m_cancelButton_Click(object sender, EventArgs e)
        {
        }
    }
}
