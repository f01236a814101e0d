/*
 * Takes progress reports from the split code and writes them into the bar and labels. Each update
 * method follows the same pattern: off the control's thread it queues a call to itself and
 * returns, and on the control's thread it sets the control directly. Any exception is logged and
 * then dropped, so a bad report never reaches the caller. The methods keep no state of their own,
 * only the label texts. UpdateLabelText and UpdateItemCntByDate both write the file and folder
 * name labels, so whichever of them runs last decides what those labels show.
 */
#region Imports
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
#endregion

namespace Split_NSF
{
    /// <summary>
    /// Shows the progress of a split: the bar, the current file, folder number and folder name,
    /// and the running document count. The copy workers report from thread-pool threads while the
    /// window's thread waits for them, so their updates are posted with BeginInvoke; an Invoke
    /// that waited would deadlock.
    /// </summary>
    internal class SplitStatus : UserControl
    {
        #region Designer fields
        /// <summary>
        /// InitializeComponent never assigns this container, so it stays null and the check in
        /// Dispose skips it.
        /// </summary>
        private IContainer components = null;
        public Panel HeaderPanel;
        public Label label1;
        public ProgressBar pbSplit;
        public Label lblFileName;
        public Label lblFolderNumber;
        public Label lblFolderName;
        public Label lblItemCount;
        public Label lblStatus;
        #endregion

        public SplitStatus()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// The header is docked at the top and the bar sits at y 70. The four info labels are
        /// stacked 30 px apart from y 120 to 210, and the dark red status line is at y 260.
        /// </summary>
        private void InitializeComponent()
        {
            this.HeaderPanel = new Panel();
            this.label1 = new Label();
            this.pbSplit = new ProgressBar();
            this.lblFileName = new Label();
            this.lblFolderNumber = new Label();
            this.lblFolderName = new Label();
            this.lblItemCount = new Label();
            this.lblStatus = new Label();
            this.HeaderPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // HeaderPanel
            // 
            this.HeaderPanel.BackgroundImage = global::Split_NSF.Properties.Resources.back3;
            this.HeaderPanel.Controls.Add(this.label1);
            this.HeaderPanel.Dock = DockStyle.Top;
            this.HeaderPanel.Font = new Font("Verdana", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.HeaderPanel.Location = new Point(0, 0);
            this.HeaderPanel.Margin = new Padding(0);
            this.HeaderPanel.Name = "HeaderPanel";
            this.HeaderPanel.Size = new Size(863, 32);
            this.HeaderPanel.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = Color.Transparent;
            this.label1.ForeColor = Color.White;
            this.label1.Location = new Point(16, 6);
            this.label1.Name = "label1";
            this.label1.Size = new Size(150, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Splitting NSF File";
            // 
            // pbSplit
            // 
            this.pbSplit.Location = new Point(19, 70);
            this.pbSplit.Name = "pbSplit";
            this.pbSplit.Size = new Size(820, 23);
            this.pbSplit.TabIndex = 1;
            // 
            // lblFileName
            // 
            this.lblFileName.Font = new Font("Verdana", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblFileName.ForeColor = Color.MidnightBlue;
            this.lblFileName.Location = new Point(19, 120);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new Size(820, 20);
            this.lblFileName.TabIndex = 2;
            // 
            // lblFolderNumber
            // 
            this.lblFolderNumber.Font = new Font("Verdana", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblFolderNumber.ForeColor = Color.MidnightBlue;
            this.lblFolderNumber.Location = new Point(19, 150);
            this.lblFolderNumber.Name = "lblFolderNumber";
            this.lblFolderNumber.Size = new Size(820, 20);
            this.lblFolderNumber.TabIndex = 3;
            // 
            // lblFolderName
            // 
            this.lblFolderName.Font = new Font("Verdana", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblFolderName.ForeColor = Color.MidnightBlue;
            this.lblFolderName.Location = new Point(19, 180);
            this.lblFolderName.Name = "lblFolderName";
            this.lblFolderName.Size = new Size(820, 20);
            this.lblFolderName.TabIndex = 4;
            // 
            // lblItemCount
            // 
            this.lblItemCount.Font = new Font("Verdana", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblItemCount.ForeColor = Color.MidnightBlue;
            this.lblItemCount.Location = new Point(19, 210);
            this.lblItemCount.Name = "lblItemCount";
            this.lblItemCount.Size = new Size(820, 20);
            this.lblItemCount.TabIndex = 5;
            // 
            // lblStatus
            // 
            this.lblStatus.Font = new Font("Verdana", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.ForeColor = Color.FromArgb(192, 0, 0);
            this.lblStatus.Location = new Point(19, 260);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new Size(820, 40);
            this.lblStatus.TabIndex = 6;
            // 
            // SplitStatus
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblItemCount);
            this.Controls.Add(this.lblFolderName);
            this.Controls.Add(this.lblFolderNumber);
            this.Controls.Add(this.lblFileName);
            this.Controls.Add(this.pbSplit);
            this.Controls.Add(this.HeaderPanel);
            this.Name = "SplitStatus";
            this.Size = new Size(863, 390);
            this.HeaderPanel.ResumeLayout(false);
            this.HeaderPanel.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        internal void UpdateProgressBarValue(int p_value)
        {
            try
            {
                if (InvokeRequired)
                {
                    // The queued call enters this method again on the control's thread, where
                    // InvokeRequired is false, so it goes on to the assignment. Without the
                    // return, the bar would also be set from the worker thread.
                    BeginInvoke(new MethodInvoker(delegate { UpdateProgressBarValue(p_value); }));
                    return;
                }
                // The designer sets neither Minimum nor Maximum, so the range stays 0 to 100. A
                // value such as 150 throws ArgumentOutOfRangeException, which is caught below, and
                // the bar keeps its previous value.
                pbSplit.Value = p_value;
            }
            catch (Exception ex)
            {
                // The log line is the time, the class and method, the stack trace, a newline and
                // the message. The exception is not rethrown.
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitStatus    ->   UpdateProgressBarValue   ->  " + ex.StackTrace + Environment.NewLine + ex.Message);
            }
        }

        internal void UpdateLabelText(string p_fileName, long p_folderNumber, string p_folderName)
        {
            try
            {
                if (InvokeRequired)
                {
                    // The delegate captures the arguments, but BeginInvoke does not wait, so the
                    // labels may show a report later than the worker has already moved past.
                    BeginInvoke(new MethodInvoker(delegate { UpdateLabelText(p_fileName, p_folderNumber, p_folderName); }));
                    return;
                }
                lblFileName.Text = "Current File: " + p_fileName;
                lblFolderNumber.Text = "Folder Number: " + p_folderNumber;
                lblFolderName.Text = "Folder Name: " + p_folderName;
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitStatus    ->   UpdateLabelText   ->  " + ex.StackTrace + Environment.NewLine + ex.Message);
            }
        }

        internal void UpdateItemCntByDate(long p_itemCount, string p_folderName, string p_fileName)
        {
            try
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(delegate { UpdateItemCntByDate(p_itemCount, p_folderName, p_fileName); }));
                    return;
                }
                // The folder number label is left as the last UpdateLabelText set it; only the
                // file, folder name and count labels change.
                lblFileName.Text = "Current File: " + p_fileName;
                lblFolderName.Text = "Folder Name: " + p_folderName;
                lblItemCount.Text = "Documents: " + p_itemCount;
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitStatus    ->   UpdateItemCntByDate   ->  " + ex.StackTrace + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// Hides the bar at the end of a run and shows where the comparison report was written.
        /// </summary>
        internal void HideProgressBar(DataTable p_objCompareTable, string p_reportPath)
        {
            try
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(delegate { HideProgressBar(p_objCompareTable, p_reportPath); }));
                    return;
                }
                // The bar is hidden, not reset. The status text is the only place the report path
                // appears.
                pbSplit.Visible = false;
                lblStatus.Text = "Splitting is finished. The comparison report is saved at " + p_reportPath;
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitStatus    ->   HideProgressBar   ->  " + ex.StackTrace + Environment.NewLine + ex.Message);
            }
        }
    }
}
