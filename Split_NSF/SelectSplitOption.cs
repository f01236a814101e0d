/*
 * Lets the user pick one of four ways to split an NSF file, and shows a note describing the chosen
 * way. Each radio button's CheckedChanged handler rewrites the shared note label. The Next and
 * Cancel buttons only raise parameterless events, so the host control subscribes to them and
 * decides what happens next. Any exception thrown by those subscribers is caught and logged here,
 * not passed on. A small holder class bundles a source path, a destination path and a selected
 * size into one object.
 */
#region Imports
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Security.Permissions;
#endregion

namespace Split_NSF
{
    internal class SelectSplitOption : UserControl
    {
        internal delegate void OnCancel();
        internal event OnCancel Cancel;
        internal delegate void OnNext();
        internal event OnNext Next;
        public string m_SrcFilePath = "";
        /// <summary>
        /// Never assigned in this class, so it stays null until code outside sets it.
        /// </summary>
        internal string m_OutlookFormat;

        #region Designer fields
        private IContainer components = null;
        public Label lblSplitMessage;
        public TableLayoutPanel SplitOptionTableLayoutPanel;
        public Panel HeaderPanel;
        public Label label1;
        public Panel panel3;
        public Label label3;
        public Panel panel4;
        public RadioButton rdbSplitByFolder;
        public RadioButton rdbSplitByYear;
        public RadioButton rdbSplitBySize;
        public RadioButton rdbSplitByDate;
        public Panel panel5;
        public Button btnCancel;
        public Button btnNext;
        #endregion

        public SelectSplitOption()
        {
            m_SrcFilePath = "";
            // Runs on every construction, so each new instance reloads the log4net XML
            // configuration.
            log4net.Config.XmlConfigurator.Configure();
            InitializeComponent();
            // The designer checks Split By Size before wiring its CheckedChanged handler, so no
            // handler runs at startup; this line sets the matching note by hand.
            lblSplitMessage.Text = " Note: Allows user to split the NSF file by size(30 MB to 50 GB).";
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
        private void InitializeComponent()
        {
            this.lblSplitMessage = new Label();
            this.SplitOptionTableLayoutPanel = new TableLayoutPanel();
            this.HeaderPanel = new Panel();
            this.label1 = new Label();
            this.panel3 = new Panel();
            this.label3 = new Label();
            this.panel4 = new Panel();
            this.rdbSplitByFolder = new RadioButton();
            this.rdbSplitByYear = new RadioButton();
            this.rdbSplitBySize = new RadioButton();
            this.rdbSplitByDate = new RadioButton();
            this.panel5 = new Panel();
            this.btnCancel = new Button();
            this.btnNext = new Button();
            this.SplitOptionTableLayoutPanel.SuspendLayout();
            this.HeaderPanel.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel5.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblSplitMessage
            // 
            this.lblSplitMessage.Font = new Font("Verdana", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblSplitMessage.ForeColor = Color.FromArgb(192, 0, 0);
            this.lblSplitMessage.Location = new Point(12, 269);
            this.lblSplitMessage.Margin = new Padding(0);
            this.lblSplitMessage.Name = "lblSplitMessage";
            this.lblSplitMessage.Size = new Size(838, 21);
            this.lblSplitMessage.TabIndex = 17;
            // 
            // SplitOptionTableLayoutPanel
            // 
            this.SplitOptionTableLayoutPanel.BackColor = Color.White;
            this.SplitOptionTableLayoutPanel.ColumnCount = 1;
            this.SplitOptionTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.SplitOptionTableLayoutPanel.Controls.Add(this.HeaderPanel, 0, 0);
            this.SplitOptionTableLayoutPanel.Controls.Add(this.panel4, 0, 2);
            this.SplitOptionTableLayoutPanel.Controls.Add(this.panel5, 0, 3);
            this.SplitOptionTableLayoutPanel.Controls.Add(this.panel3, 0, 1);
            this.SplitOptionTableLayoutPanel.Dock = DockStyle.Fill;
            this.SplitOptionTableLayoutPanel.Font = new Font("Verdana", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.SplitOptionTableLayoutPanel.Location = new Point(0, 0);
            this.SplitOptionTableLayoutPanel.Margin = new Padding(0);
            this.SplitOptionTableLayoutPanel.Name = "SplitOptionTableLayoutPanel";
            this.SplitOptionTableLayoutPanel.RowCount = 4;
            this.SplitOptionTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.SplitOptionTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.SplitOptionTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 299F));
            this.SplitOptionTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F));
            this.SplitOptionTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.SplitOptionTableLayoutPanel.Size = new Size(863, 390);
            this.SplitOptionTableLayoutPanel.TabIndex = 1;
            // 
            // HeaderPanel
            // 
            this.HeaderPanel.BackgroundImage = global::Split_NSF.Properties.Resources.back3;
            this.HeaderPanel.Controls.Add(this.label1);
            this.HeaderPanel.Dock = DockStyle.Fill;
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
            this.label1.Margin = new Padding(0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(214, 16);
            this.label1.TabIndex = 1;
            this.label1.Text = "Step 1: Select Option of Split";
            // 
            // panel3
            // 
            this.panel3.BackgroundImage = global::Split_NSF.Properties.Resources.subHeadingBack;
            this.panel3.BackgroundImageLayout = ImageLayout.Stretch;
            this.panel3.Controls.Add(this.label3);
            this.panel3.Dock = DockStyle.Fill;
            this.panel3.Font = new Font("Verdana", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.panel3.Location = new Point(0, 32);
            this.panel3.Margin = new Padding(0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(863, 24);
            this.panel3.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = Color.Transparent;
            this.label3.ForeColor = Color.DarkRed;
            this.label3.Location = new Point(16, 4);
            this.label3.Name = "label3";
            this.label3.Size = new Size(92, 16);
            this.label3.TabIndex = 3;
            this.label3.Text = "Split Option";
            // 
            // panel4
            // 
            this.panel4.BackColor = Color.Transparent;
            this.panel4.Controls.Add(this.lblSplitMessage);
            this.panel4.Controls.Add(this.rdbSplitByFolder);
            this.panel4.Controls.Add(this.rdbSplitByYear);
            this.panel4.Controls.Add(this.rdbSplitBySize);
            this.panel4.Controls.Add(this.rdbSplitByDate);
            this.panel4.Dock = DockStyle.Fill;
            this.panel4.Location = new Point(0, 56);
            this.panel4.Margin = new Padding(0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new Size(863, 299);
            this.panel4.TabIndex = 4;
            // 
            // rdbSplitByFolder
            // 
            this.rdbSplitByFolder.AutoSize = true;
            this.rdbSplitByFolder.Font = new Font("Verdana", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.rdbSplitByFolder.ForeColor = Color.MidnightBlue;
            this.rdbSplitByFolder.Location = new Point(19, 205);
            this.rdbSplitByFolder.Margin = new Padding(0);
            this.rdbSplitByFolder.Name = "rdbSplitByFolder";
            this.rdbSplitByFolder.Size = new Size(121, 20);
            this.rdbSplitByFolder.TabIndex = 16;
            this.rdbSplitByFolder.Text = "Split By Folder";
            this.rdbSplitByFolder.UseVisualStyleBackColor = true;
            this.rdbSplitByFolder.CheckedChanged += new EventHandler(this.rdbSplitByFolder_CheckedChanged);
            // 
            // rdbSplitByYear
            // 
            this.rdbSplitByYear.AutoSize = true;
            this.rdbSplitByYear.Font = new Font("Verdana", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.rdbSplitByYear.ForeColor = Color.MidnightBlue;
            this.rdbSplitByYear.Location = new Point(19, 144);
            this.rdbSplitByYear.Margin = new Padding(0);
            this.rdbSplitByYear.Name = "rdbSplitByYear";
            this.rdbSplitByYear.Size = new Size(111, 20);
            this.rdbSplitByYear.TabIndex = 15;
            this.rdbSplitByYear.Text = "Split By Year";
            this.rdbSplitByYear.UseVisualStyleBackColor = true;
            this.rdbSplitByYear.CheckedChanged += new EventHandler(this.rdbSplitByYear_CheckedChanged);
            // 
            // rdbSplitBySize
            // 
            this.rdbSplitBySize.AutoSize = true;
            this.rdbSplitBySize.Checked = true;
            this.rdbSplitBySize.Font = new Font("Verdana", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.rdbSplitBySize.ForeColor = Color.MidnightBlue;
            this.rdbSplitBySize.Location = new Point(19, 34);
            this.rdbSplitBySize.Margin = new Padding(0);
            this.rdbSplitBySize.Name = "rdbSplitBySize";
            this.rdbSplitBySize.Size = new Size(108, 20);
            this.rdbSplitBySize.TabIndex = 14;
            this.rdbSplitBySize.TabStop = true;
            this.rdbSplitBySize.Text = "Split By Size";
            this.rdbSplitBySize.UseVisualStyleBackColor = true;
            this.rdbSplitBySize.CheckedChanged += new EventHandler(this.rdbSplitBySize_CheckedChanged);
            // 
            // rdbSplitByDate
            // 
            this.rdbSplitByDate.AutoSize = true;
            this.rdbSplitByDate.Font = new Font("Verdana", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.rdbSplitByDate.ForeColor = Color.MidnightBlue;
            this.rdbSplitByDate.Location = new Point(19, 90);
            this.rdbSplitByDate.Margin = new Padding(0);
            this.rdbSplitByDate.Name = "rdbSplitByDate";
            this.rdbSplitByDate.Size = new Size(112, 20);
            this.rdbSplitByDate.TabIndex = 13;
            this.rdbSplitByDate.Text = "Split By Date";
            this.rdbSplitByDate.UseVisualStyleBackColor = true;
            this.rdbSplitByDate.CheckedChanged += new EventHandler(this.rdbSplitByDate_CheckedChanged);
            // 
            // panel5
            // 
            this.panel5.BackColor = Color.Transparent;
            this.panel5.BackgroundImage = global::Split_NSF.Properties.Resources.back3;
            this.panel5.Controls.Add(this.btnCancel);
            this.panel5.Controls.Add(this.btnNext);
            this.panel5.Font = new Font("Verdana", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.panel5.Location = new Point(0, 355);
            this.panel5.Margin = new Padding(0);
            this.panel5.Name = "panel5";
            this.panel5.Size = new Size(863, 35);
            this.panel5.TabIndex = 6;
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = Color.White;
            this.btnCancel.ForeColor = Color.MidnightBlue;
            this.btnCancel.Location = new Point(723, 2);
            this.btnCancel.Margin = new Padding(0);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(90, 29);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnNext
            // 
            this.btnNext.BackColor = Color.White;
            this.btnNext.ForeColor = Color.MidnightBlue;
            this.btnNext.Location = new Point(630, 2);
            this.btnNext.Margin = new Padding(0);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new Size(90, 29);
            this.btnNext.TabIndex = 0;
            this.btnNext.Text = "Next >>";
            this.btnNext.UseVisualStyleBackColor = false;
            this.btnNext.Click += new EventHandler(this.btnNext_Click);
            // 
            // SelectSplitOption
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.SplitOptionTableLayoutPanel);
            this.Name = "SelectSplitOption";
            this.Size = new Size(863, 390);
            this.SplitOptionTableLayoutPanel.ResumeLayout(false);
            this.HeaderPanel.ResumeLayout(false);
            this.HeaderPanel.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.panel5.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// If nothing is subscribed, the click does nothing.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            try
            {
                Application.DoEvents();
                if (Next != null)
                {
                    Next();
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so a failing Next subscriber leaves the
                // user on this step without an error dialog.
                Message.objLogFile.Error(DateTime.Now.ToString() + "SelectSplitOption    ->   btnNext_Click   ->  " + ex.StackTrace + Environment.NewLine + ex.Message);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Application.DoEvents();
                if (Cancel != null)
                {
                    Cancel();
                }
            }
            catch (Exception ex)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SelectSplitOption    ->   btnCancel_Click   ->  " + ex.StackTrace + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// The handler does not test Checked, so it also runs when this button is cleared; the note
        /// shown is whichever handler ran last.
        /// </summary>
        private void rdbSplitByDate_CheckedChanged(object sender, EventArgs e)
        {
            Application.DoEvents();
            lblSplitMessage.Text = "Note: Allows user to split the NSF file by specified date.";
        }

        private void rdbSplitBySize_CheckedChanged(object sender, EventArgs e)
        {
            Application.DoEvents();
            lblSplitMessage.Text = " Note: Allows user to split the NSF file by size(30 MB to 50 GB).";
        }

        private void rdbSplitByYear_CheckedChanged(object sender, EventArgs e)
        {
            Application.DoEvents();
            lblSplitMessage.Text = "Note: Allows user to split the NSF file by specified year.";
        }

        private void rdbSplitByFolder_CheckedChanged(object sender, EventArgs e)
        {
            Application.DoEvents();
            lblSplitMessage.Text = "Note: Splits NSF file by folder. Each folder is converted to a new NSF file.";
        }
    }
    #region threadData
    /// <summary>
    /// Carries the two paths and the selected size together as one object, so they can be passed as
    /// a single argument.
    /// </summary>
    class ThreadDataSingleThread
    {
        internal string m_destNSFPath;
        internal string m_SrcNSFPath;
        internal int m_selSize;

        public ThreadDataSingleThread(string f_destNSFPath, int f_selSize, string p_SrcPath)
        {
            m_SrcNSFPath = p_SrcPath;
            m_destNSFPath = f_destNSFPath;
            m_selSize = f_selSize;
        }
    }
    #endregion threadData
}
