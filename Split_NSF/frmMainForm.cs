/*
 * Walks the user through a split using three panels that fill the same client area: the option
 * chooser, the input panel and the status control. Only one of them is shown at a time, switched
 * by setting Visible. The constructor keeps the two paths and wires the chooser's Next and Cancel
 * events. Next stores the chosen option in m_SplitOption, and the Start click reads it to pick
 * both the splitter class and which input value to pass. Start loads the Notes interop through
 * RegisterDomino, opens the source, collects its folders and hands them, with the status control,
 * to the splitter.
 */
#region Imports
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Domino;
using PrinoVex.Gadgets;
#endregion

namespace Split_NSF
{
    /// <summary>
    /// The main window. Step 1 (SelectSplitOption) picks how to split, step 2 takes what that
    /// option needs, and the run shows its progress in SplitStatus.
    /// </summary>
    internal class frmMainForm : Form
    {
        /// <summary>
        /// Both paths are set once in the constructor and only read afterwards. The destination is
        /// used as a folder: the report is combined under it.
        /// </summary>
        private string m_destPath;
        private string m_srcPath;
        /// <summary>
        /// Holds the enum's zero value until Next runs. The Start button is inside pnlSplitInput,
        /// which only Next makes visible, so Start always sees a choice made by Next.
        /// </summary>
        private SplitOption m_SplitOption;

        #region Designer fields
        private IContainer components = null;
        public SelectSplitOption SelectSplitOptionControl;
        public SplitStatus SplitStatusControl;
        public Panel pnlSplitInput;
        public Panel HeaderPanel;
        public Label lblStep;
        public Label lblInput;
        public NumericUpDown nudSize;
        public DateTimePicker dtpDate;
        public NumericUpDown nudFromYear;
        public Label lblToYear;
        public NumericUpDown nudToYear;
        public Button btnStart;
        #endregion

        public frmMainForm(string destinationPath, string sourcePath)
        {
            m_destPath = destinationPath;
            m_srcPath = sourcePath;
            InitializeComponent();
            // The handlers are attached after InitializeComponent because SelectSplitOptionControl
            // is created there; attaching them earlier would throw NullReferenceException.
            SelectSplitOptionControl.Next += new SelectSplitOption.OnNext(SelectSplitOptionControl_Next);
            SelectSplitOptionControl.Cancel += new SelectSplitOption.OnCancel(SelectSplitOptionControl_Cancel);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// nudSize, dtpDate and nudFromYear share the location (260, 88), and Next makes only the
        /// needed ones visible. nudSize allows 30 to 51200. Both year boxes start at the current
        /// year, read when the form is built.
        /// </summary>
        private void InitializeComponent()
        {
            this.SelectSplitOptionControl = new SelectSplitOption();
            this.SplitStatusControl = new SplitStatus();
            this.pnlSplitInput = new Panel();
            this.HeaderPanel = new Panel();
            this.lblStep = new Label();
            this.lblInput = new Label();
            this.nudSize = new NumericUpDown();
            this.dtpDate = new DateTimePicker();
            this.nudFromYear = new NumericUpDown();
            this.lblToYear = new Label();
            this.nudToYear = new NumericUpDown();
            this.btnStart = new Button();
            this.pnlSplitInput.SuspendLayout();
            this.HeaderPanel.SuspendLayout();
            ((ISupportInitialize)(this.nudSize)).BeginInit();
            ((ISupportInitialize)(this.nudFromYear)).BeginInit();
            ((ISupportInitialize)(this.nudToYear)).BeginInit();
            this.SuspendLayout();
            // 
            // SelectSplitOptionControl
            // 
            this.SelectSplitOptionControl.Dock = DockStyle.Fill;
            this.SelectSplitOptionControl.Location = new Point(0, 0);
            this.SelectSplitOptionControl.Name = "SelectSplitOptionControl";
            this.SelectSplitOptionControl.Size = new Size(863, 390);
            this.SelectSplitOptionControl.TabIndex = 0;
            // 
            // SplitStatusControl
            // 
            this.SplitStatusControl.Dock = DockStyle.Fill;
            this.SplitStatusControl.Location = new Point(0, 0);
            this.SplitStatusControl.Name = "SplitStatusControl";
            this.SplitStatusControl.Size = new Size(863, 390);
            this.SplitStatusControl.TabIndex = 2;
            this.SplitStatusControl.Visible = false;
            // 
            // pnlSplitInput
            // 
            this.pnlSplitInput.BackColor = Color.White;
            this.pnlSplitInput.Controls.Add(this.btnStart);
            this.pnlSplitInput.Controls.Add(this.nudToYear);
            this.pnlSplitInput.Controls.Add(this.lblToYear);
            this.pnlSplitInput.Controls.Add(this.nudFromYear);
            this.pnlSplitInput.Controls.Add(this.dtpDate);
            this.pnlSplitInput.Controls.Add(this.nudSize);
            this.pnlSplitInput.Controls.Add(this.lblInput);
            this.pnlSplitInput.Controls.Add(this.HeaderPanel);
            this.pnlSplitInput.Dock = DockStyle.Fill;
            this.pnlSplitInput.Location = new Point(0, 0);
            this.pnlSplitInput.Name = "pnlSplitInput";
            this.pnlSplitInput.Size = new Size(863, 390);
            this.pnlSplitInput.TabIndex = 1;
            this.pnlSplitInput.Visible = false;
            // 
            // HeaderPanel
            // 
            this.HeaderPanel.BackgroundImage = global::Split_NSF.Properties.Resources.back3;
            this.HeaderPanel.Controls.Add(this.lblStep);
            this.HeaderPanel.Dock = DockStyle.Top;
            this.HeaderPanel.Font = new Font("Verdana", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.HeaderPanel.Location = new Point(0, 0);
            this.HeaderPanel.Name = "HeaderPanel";
            this.HeaderPanel.Size = new Size(863, 32);
            this.HeaderPanel.TabIndex = 0;
            // 
            // lblStep
            // 
            this.lblStep.AutoSize = true;
            this.lblStep.BackColor = Color.Transparent;
            this.lblStep.ForeColor = Color.White;
            this.lblStep.Location = new Point(16, 6);
            this.lblStep.Name = "lblStep";
            this.lblStep.Size = new Size(214, 16);
            this.lblStep.TabIndex = 0;
            // 
            // lblInput
            // 
            this.lblInput.AutoSize = true;
            this.lblInput.Font = new Font("Verdana", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblInput.ForeColor = Color.MidnightBlue;
            this.lblInput.Location = new Point(19, 90);
            this.lblInput.Name = "lblInput";
            this.lblInput.Size = new Size(160, 16);
            this.lblInput.TabIndex = 1;
            // 
            // nudSize
            // 
            this.nudSize.Location = new Point(260, 88);
            this.nudSize.Maximum = new decimal(new int[] { 51200, 0, 0, 0 });
            this.nudSize.Minimum = new decimal(new int[] { 30, 0, 0, 0 });
            this.nudSize.Name = "nudSize";
            this.nudSize.Size = new Size(120, 20);
            this.nudSize.TabIndex = 2;
            this.nudSize.Value = new decimal(new int[] { 30, 0, 0, 0 });
            // 
            // dtpDate
            // 
            this.dtpDate.Format = DateTimePickerFormat.Short;
            this.dtpDate.Location = new Point(260, 88);
            this.dtpDate.Name = "dtpDate";
            this.dtpDate.Size = new Size(120, 20);
            this.dtpDate.TabIndex = 3;
            // 
            // nudFromYear
            // 
            this.nudFromYear.Location = new Point(260, 88);
            this.nudFromYear.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            this.nudFromYear.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudFromYear.Name = "nudFromYear";
            this.nudFromYear.Size = new Size(80, 20);
            this.nudFromYear.TabIndex = 4;
            this.nudFromYear.Value = new decimal(new int[] { DateTime.Now.Year, 0, 0, 0 });
            // 
            // lblToYear
            // 
            this.lblToYear.AutoSize = true;
            this.lblToYear.Font = new Font("Verdana", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblToYear.ForeColor = Color.MidnightBlue;
            this.lblToYear.Location = new Point(360, 90);
            this.lblToYear.Name = "lblToYear";
            this.lblToYear.Size = new Size(60, 16);
            this.lblToYear.TabIndex = 5;
            this.lblToYear.Text = "To Year:";
            // 
            // nudToYear
            // 
            this.nudToYear.Location = new Point(440, 88);
            this.nudToYear.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            this.nudToYear.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudToYear.Name = "nudToYear";
            this.nudToYear.Size = new Size(80, 20);
            this.nudToYear.TabIndex = 6;
            this.nudToYear.Value = new decimal(new int[] { DateTime.Now.Year, 0, 0, 0 });
            // 
            // btnStart
            // 
            this.btnStart.BackColor = Color.White;
            this.btnStart.Font = new Font("Verdana", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnStart.ForeColor = Color.MidnightBlue;
            this.btnStart.Location = new Point(723, 357);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new Size(90, 29);
            this.btnStart.TabIndex = 7;
            this.btnStart.Text = "Start";
            this.btnStart.UseVisualStyleBackColor = false;
            this.btnStart.Click += new EventHandler(this.btnStart_Click);
            // 
            // frmMainForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(863, 390);
            this.Controls.Add(this.SelectSplitOptionControl);
            this.Controls.Add(this.pnlSplitInput);
            this.Controls.Add(this.SplitStatusControl);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frmMainForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "PrinoVex NSF Split";
            this.pnlSplitInput.ResumeLayout(false);
            this.pnlSplitInput.PerformLayout();
            this.HeaderPanel.ResumeLayout(false);
            this.HeaderPanel.PerformLayout();
            ((ISupportInitialize)(this.nudSize)).EndInit();
            ((ISupportInitialize)(this.nudFromYear)).EndInit();
            ((ISupportInitialize)(this.nudToYear)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        private void SelectSplitOptionControl_Cancel()
        {
            // No database has been opened before Start, so closing is all Cancel has to do.
            this.Close();
        }

        /// <summary>
        /// Shows the one input that the checked option's split takes: a size in MB for size and
        /// folder, a date for date, and a from-year and a to-year for year.
        /// </summary>
        private void SelectSplitOptionControl_Next()
        {
            // The checks run in order, and anything not matched by the first three gives Folder,
            // including the case where no radio button is checked.
            if (SelectSplitOptionControl.rdbSplitBySize.Checked)
            {
                m_SplitOption = SplitOption.Size;
            }
            else if (SelectSplitOptionControl.rdbSplitByDate.Checked)
            {
                m_SplitOption = SplitOption.Date;
            }
            else if (SelectSplitOptionControl.rdbSplitByYear.Checked)
            {
                m_SplitOption = SplitOption.Year;
            }
            else
            {
                m_SplitOption = SplitOption.Folder;
            }
            // The enum value is shown through its name, for example "Step 2: Split By Date".
            lblStep.Text = "Step 2: Split By " + m_SplitOption;
            // lblToYear shares the year boxes' visibility, so the "To Year:" label appears only
            // for a year split.
            nudSize.Visible = (m_SplitOption == SplitOption.Size || m_SplitOption == SplitOption.Folder);
            dtpDate.Visible = (m_SplitOption == SplitOption.Date);
            nudFromYear.Visible = lblToYear.Visible = nudToYear.Visible = (m_SplitOption == SplitOption.Year);
            if (m_SplitOption == SplitOption.Date)
            {
                lblInput.Text = "Split Date:";
            }
            else if (m_SplitOption == SplitOption.Year)
            {
                lblInput.Text = "From Year:";
            }
            else
            {
                lblInput.Text = "Size of each file (MB):";
            }
            SelectSplitOptionControl.Visible = false;
            pnlSplitInput.Visible = true;
        }

        /// <summary>
        /// Opens the source through the Notes client, lists its folders and runs the chosen split
        /// on this thread, as the split classes expect, then shows where the report is.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            try
            {
                RegisterDomino objRegDom = new RegisterDomino();
                // On failure the input panel stays shown, so the user can press Start again after
                // fixing the cause.
                if (!objRegDom.LoadDLLOnce())
                {
                    Util.ShowAlert("PrinoVex", "PrinoVex NSF Split", "Lotus Notes client is not found. Please install Lotus Notes and try it again.", Choice.OK, IconType.Information);
                    return;
                }
                NotesDatabase objSrcDB = objRegDom.initializeDB(m_srcPath);
                if (objSrcDB == null)
                {
                    Util.ShowAlert("PrinoVex", "PrinoVex NSF Split", "Unable to open the source NSF file.", Choice.OK, IconType.Information);
                    return;
                }
                ArrayList folderList = objRegDom.GetALLFolders(objSrcDB);
                // The panels are switched before the split starts.
                pnlSplitInput.Visible = false;
                SplitStatusControl.Visible = true;
                // The split runs on this thread and blocks the message loop until it returns.
                // DoEvents lets the status panel paint first.
                Application.DoEvents();

                switch (m_SplitOption)
                {
                    case SplitOption.Size:
                        // A source that is a private address book gets the "Names" template; any
                        // other source gets "DefaultMailTemplate".
                        string strTemplate = objSrcDB.IsPrivateAddressBook ? "Names" : "DefaultMailTemplate";
                        string strDstPath = objRegDom.createEmptyNSFfile(Path.GetFileName(m_srcPath), m_destPath, strTemplate);
                        // Only the size split gets a destination database made and opened here;
                        // the other splits get just the destination folder. The size is cast to
                        // int, so 30 stays 30.
                        new SplitBySize(SplitStatusControl).splitBySize(objSrcDB, objRegDom.initializeDB(strDstPath), strDstPath, (int)nudSize.Value, m_srcPath, folderList, objRegDom);
                        break;
                    case SplitOption.Date:
                        new SplitByDate(SplitStatusControl).splitByDate(dtpDate.Value, objSrcDB, m_destPath, m_srcPath, folderList, objRegDom);
                        break;
                    case SplitOption.Year:
                        // The years are passed as text, so 2020 becomes "2020". Nothing here
                        // checks that the from-year is not after the to-year.
                        new SplitByYear(SplitStatusControl).SplitbyYear(objSrcDB, m_destPath, m_srcPath, nudFromYear.Value.ToString(), nudToYear.Value.ToString(), folderList, objRegDom);
                        break;
                    default:
                        // The default branch covers Folder. It reuses nudSize, cast to long.
                        new SplitByFolder(SplitStatusControl).splitByFolder(objSrcDB, m_destPath, m_srcPath, (long)nudSize.Value, folderList, objRegDom);
                        break;
                }

                Application.DoEvents();
                // This runs on the window's thread, so the update and the HideProgressBar call
                // below apply at once, without being queued.
                SplitStatusControl.UpdateProgressBarValue(100);
                // The report path is always CompareNSF.csv in the destination folder, whatever
                // option was chosen.
                SplitStatusControl.HideProgressBar(null, Path.Combine(m_destPath, "CompareNSF.csv"));
                Message.objLogFile.Debug("Split Done.................." + DateTime.Now);
                Util.ShowAlert("PrinoVex", "PrinoVex NSF Split", "The splitting process is completed.", Choice.OK, IconType.Information);
            }
            catch (Exception ex)
            {
                // A failure anywhere, including inside a splitter, is only logged. The status
                // panel stays up and no alert is shown.
                Message.objLogFile.Error(DateTime.Now.ToString() + "frmMainForm    ->   btnStart_Click   ->  " + ex.StackTrace + Environment.NewLine + ex.Message);
            }
        }
    }
}
