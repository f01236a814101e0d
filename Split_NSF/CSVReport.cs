/*
 * Writes a DataTable to a CSV file, first adding total rows chosen by the report kind.
 * CreateCSVfile is the entry point. For "ByFolder" it calls FindTotal, which appends a blank row
 * and a totals row. For "BySize", "ByDate" and "ByYear" it calls sumDiff to fill each row's last
 * two columns, adds an empty row, then calls ColumnWiseTotal to append a "Total" row; any other
 * operation string gets no extra rows. DataTable is a reference type, so these rows are added to
 * the caller's own table, and errors while totalling are logged through Message.objLogFile instead
 * of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;

using System.IO;
using System.Windows.Forms;

using Control = System.Windows.Forms.Control;

namespace Split_NSF
{
    class CSVReport
    {
        /// <summary>
        /// Sets each row's second-to-last column to the sum of columns 3 up to it, and the last
        /// column to column 2 minus that sum. For example, column 2 = "10" with "4" and "5" in
        /// columns 3 and 4 gives 9 and 1.
        /// </summary>
        private void sumDiff(ref DataTable m_objCompareTable)
        {
            try
            {
                int intFileSum = 0;
                int intDifference = 0;
                for (int intRowCount = 0; intRowCount < m_objCompareTable.Rows.Count; intRowCount++)
                {
                    intFileSum = 0;
                    // Stops two short of the end, so the sum and difference columns are not added
                    // into the sum.
                    for (int intColumnCount = 3; intColumnCount < m_objCompareTable.Columns.Count - 2; intColumnCount++)
                    {
                        try
                        {
                            string Value = m_objCompareTable.Rows[intRowCount][intColumnCount].ToString();

                            // A blank cell is written back as "0", so the CSV shows 0 there.
                            if (Value == null || Value == "")
                            {
                                m_objCompareTable.Rows[intRowCount][intColumnCount] = "0";
                                Value = "0";
                            }
                            // A cell that is not a whole number throws here, and the empty catch
                            // skips it, so it adds nothing to the sum.
                            intFileSum = intFileSum + Convert.ToInt32(Value);
                        }
                        catch (Exception excep)
                        {

                        }
                    }
                    m_objCompareTable.Rows[intRowCount][m_objCompareTable.Columns.Count - 2] = intFileSum;
                    string strSourceCount = m_objCompareTable.Rows[intRowCount][2].ToString();
                    // If column 2 is not a number, this throws to the outer catch. The sum is
                    // already written, but this row gets no difference and later rows are not
                    // processed.
                    intDifference = Convert.ToInt32(strSourceCount) - intFileSum;

                    m_objCompareTable.Rows[intRowCount][m_objCompareTable.Columns.Count - 1] = intDifference;
                    intDifference = 0;
                }
            }
            catch (Exception exp)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "   " + "CSVReport    ->  sumDiff ->  " + exp.StackTrace + Environment.NewLine + exp.Message);
            }

        }

        /// <summary>
        /// Appends a "Total" row whose columns from 2 onward hold that column's sum over every row
        /// except the last. CreateCSVfile adds an empty row just before calling this, so that empty
        /// row is the one left out.
        /// </summary>
        public void ColumnWiseTotal(ref DataTable dtable)
        {
            DataRow drow = dtable.NewRow();
            drow[0] = "Total";

            int intTableColumSum = 0;
            try
            {
                for (int intColumnCount = 2; intColumnCount < dtable.Columns.Count; intColumnCount++)
                {
                    intTableColumSum = 0;
                    for (int intRowCount = 0; intRowCount < dtable.Rows.Count - 1; intRowCount++)
                    {
                        if (string.IsNullOrEmpty(dtable.Rows[intRowCount][intColumnCount].ToString()))
                        {
                            dtable.Rows[intRowCount][intColumnCount] = "0";
                        }
                        // Unlike sumDiff, a cell that is not a number throws out of both loops
                        // here. The error is logged, and columns not yet reached stay empty in the
                        // total row.
                        intTableColumSum = intTableColumSum + Convert.ToInt32(dtable.Rows[intRowCount][intColumnCount]);
                    }
                    drow[intColumnCount] = intTableColumSum;

                }
            }
            catch (Exception exp)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "   " + "CSVReport    ->  ColumnWiseTotal ->  " + exp.StackTrace + Environment.NewLine + exp.Message);
            }
            finally
            {
                // Sits in finally, so the total row is added even when summing failed part way.
                dtable.Rows.Add(drow);
            }
        }

        /// <summary>
        /// Appends an empty separator row and then a row labelled "Source Total" and "Destination
        /// Total". The table needs the four named columns; if one is missing, the outer catch logs
        /// the error and neither row is added.
        /// </summary>
        public void FindTotal(ref   DataTable dtable)
        {
            try
            {
                int intSourceTotalMail = 0;
                int intMailAdded = 0;
                string strFolder = "", previousFolderName = "";
                // previousFolderName holds only the last name seen, so a folder counts its total
                // mails again when it reappears after another folder. With folders A, A, B, A and
                // totals 10, 10, 5, 10, the source total is 25. Because the name starts empty, a
                // leading row with an empty folder name adds no total mails.
                for (int intSourceFolder = 0; intSourceFolder < dtable.Rows.Count; intSourceFolder++)
                {
                    try
                    {

                        string Value = dtable.Rows[intSourceFolder][3].ToString();

                        if (Value == null || Value == "")
                        {
                            dtable.Rows[intSourceFolder][3] = "0";
                            Value = "0";
                        }

                        // Added mails are counted on every row, unlike total mails, which are
                        // counted once per folder. They are counted first, so a total that is
                        // not a number does not drop them.
                        intMailAdded = intMailAdded + Convert.ToInt32(dtable.Rows[intSourceFolder][3]);

                        //start:Added to mail Accumulate only one time.
                        strFolder = dtable.Rows[intSourceFolder][0].ToString();
                        if (strFolder != previousFolderName)
                        {
                            intSourceTotalMail = intSourceTotalMail + Convert.ToInt32(dtable.Rows[intSourceFolder][1]);
                            previousFolderName = strFolder;
                        }  //end:
                    }
                    catch (Exception excep)
                    {

                    }
                }
                DataRow drow = dtable.NewRow();
                drow["Source Folder Name"] = "";
                drow["Total Mails"] = "";
                drow["Destination Folder Name"] = "";
                drow["Added Mails"] = "";
                dtable.Rows.Add(drow);

                drow = dtable.NewRow();
                drow["Source Folder Name"] = "Source Total";
                drow["Total Mails"] = intSourceTotalMail;
                drow["Destination Folder Name"] = "Destination Total";
                drow["Added Mails"] = intMailAdded;
                dtable.Rows.Add(drow);
            }
            catch (Exception exp)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "   " + "CSVReport    ->  FindTotal ->  " + exp.StackTrace + Environment.NewLine + exp.Message);
            }
        }


        /// <summary>
        /// Overwrites any file at strFilePath. p_operation is compared case-sensitively, and the
        /// file is opened before any totals are added.
        /// </summary>
        public void CreateCSVfile(DataTable dtable, string strFilePath, string p_operation)
        {
            string Str = null;
            StreamWriter mywriter = new StreamWriter(strFilePath, false);

            if (p_operation == "ByFolder")
            {
                FindTotal(ref dtable);
            }

            // Turns blank cells into "0" in the same columns that sumDiff sums.
            if (p_operation == "BySize" || p_operation == "ByDate" || p_operation == "ByYear")
            {
                for (int intRowCount = 0; intRowCount < dtable.Rows.Count; intRowCount++)
                {
                    for (int intColumnCount = 3; intColumnCount < dtable.Columns.Count - 2; intColumnCount++)
                    {
                        try
                        {
                            string Value = dtable.Rows[intRowCount][intColumnCount].ToString();

                            if (Value == null || Value == "")
                            {
                                dtable.Rows[intRowCount][intColumnCount] = "0";
                            }
                        }
                        catch (Exception excep)
                        {

                        }
                    }
                }
            }

            if (p_operation == "BySize" || p_operation == "ByDate" || p_operation == "ByYear")
            {
                sumDiff(ref dtable);
                // The empty row leaves a gap before the total and is the last row, which
                // ColumnWiseTotal leaves out of its sums.
                DataRow newRow = dtable.NewRow();
                dtable.Rows.Add(newRow);
                ColumnWiseTotal(ref dtable);
            }

            int iColCount = dtable.Columns.Count;
            for (int i = 0; i < iColCount; i++)
            {
                // The header line holds the column names, written without any quoting.
                mywriter.Write(dtable.Columns[i]);
                if (i < iColCount - 1)
                {
                    mywriter.Write(",");
                }
            }
            mywriter.Write(mywriter.NewLine);

            foreach (DataRow dr in dtable.Rows)
            {
                for (int i = 0; i < iColCount; i++)
                {
                    // DBNull cells write nothing, so they leave an empty field between the commas.
                    if (!Convert.IsDBNull(dr[i]))
                    {
                        Str = dr[i].ToString();
                        Str = Str.Replace("%2F", "/");
                        Str = Str.Replace("%5C", "\\");
                        // "%25" is replaced last, so text that reads "%252F" or "%255C" comes out
                        // as "%2F" or "%5C" and not "/" or a backslash.
                        Str = Str.Replace("%25", "%");
                        // A value with a comma or a quote is quoted, so it stays one field.
                        if (Str.Contains(",") || Str.Contains("\""))
                            Str = "\"" + Str.Replace("\"", "\"\"") + "\"";
                        mywriter.Write(Str);
                    }
                    // Commas go only between fields, so there is no trailing comma.
                    if (i < iColCount - 1)
                    {
                        mywriter.Write(",");
                    }
                }
                mywriter.Write(mywriter.NewLine);
            }
            mywriter.Close();

        }
    }

    /// <summary>
    /// Pairs a column name with a dictionary from string keys to int values.
    /// </summary>
    class holdData
    {
        public string colname;
        public Dictionary<string, int> dictionary;
    }

}
