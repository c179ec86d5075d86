/*
 * Builds a statistics report in Excel. When the form loads, it runs one of two Access SQL queries
 * and writes the result to a new, visible workbook. The queries count matching records by sex, by
 * five-year age band and by whole years between OnoshDate and NasBarsanOgnoo. The constructor only
 * stores the date range, the address filter and the report type, and EMT3032_Load picks the query
 * by type, fills its placeholders and calls GetSummaryReport. GetSummaryReport writes header rows
 * 1 to 5, puts a subtotal row before each parent's child rows from row 6, and adds a grand-total
 * row. The form itself shows a fixed message and a close button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using System.Data.OleDb;
using DataTable = System.Data.DataTable;

namespace SmartCancerWindows.Forms.CrystalForms
{
    public class EMT3032 : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// Excel application, sheet and workbook behind the report. GetSummaryReport creates new
        /// ones on every call and leaves the application visible and under the user's control.
        /// </summary>
        Microsoft.Office.Interop.Excel.Application xl;
        Microsoft.Office.Interop.Excel._Worksheet ws;
        Microsoft.Office.Interop.Excel._Workbook wkb;
        /// <summary>
        /// Returns one row per IcdGroup1 entry under its ParentGroup, and cntParent is the number
        /// of IcdGroup1 rows sharing that parent. The LEFT JOIN keeps groups with no matching
        /// records, whose counts are then null. Placeholders: {0} is the sheet row and is kept for
        /// a second formatting, {1} is an extra AND filter on address, and {2} and {3} are the
        /// inclusive start and end dates compared with DATEVALUE(GerchilsenOgnoo). Records are
        /// dropped when they match a ToInfo row with ComingFlag FALSE on RegisterID and
        /// from-address, when IsLost is true, or when no AM7 row matches.
        /// </summary>
        string queryNasology = "SELECT pID, grp.gID AS gID, cntParent, pGroup, gGroup, C4,C5,C6,C7,C8,C9,C10,C11,C12,C13,C14,C15,C16,C17,C18,C19,C20,C21,C22,C23,C24,C25,C26,C27,C28,C29,C30,C31,C32,C33,C34,C35,C36,C37,C38, C39, C40, C41, C42, C43,C44,C45,C46,C47,C48, C49, '=SUM(AL{0}:AV{0})' AS C50 " +
                                "FROM (SELECT p.ID AS pID, g.ID AS gID, cnt.cntParent, p.GroupName AS pGroup, g.GroupName AS gGroup FROM (IcdGroup1 g INNER JOIN ParentGroup p ON p.ID = g.ParentID) INNER JOIN (SELECT ParentID, COUNT(*) AS cntParent FROM IcdGroup1 GROUP BY ParentID) AS cnt ON cnt.ParentID = p.ID) grp LEFT JOIN " +
                                "(SELECT gID, '=SUM(D{0}:E{0})' AS C4, SUM(IIF(Gender = '1',1,0)) AS C5, SUM(IIF(Gender = '2',1,0)) AS C6, SUM(IIF(age BETWEEN 0 AND 4 AND Gender = '1',1,0)) AS C7, SUM(IIF(age BETWEEN 0 AND 4 AND Gender = '2',1,0)) AS C8, SUM(IIF(age BETWEEN 5 AND 9 AND Gender = '1',1,0)) AS C9, SUM(IIF(age BETWEEN 5 AND 9 AND Gender = '2',1,0)) AS C10, SUM(IIF(age BETWEEN 10 AND 14 AND Gender = '1',1,0)) AS C11, SUM(IIF(age BETWEEN 10 AND 14 AND Gender = '2',1,0)) AS C12, SUM(IIF(age BETWEEN 15 AND 19 AND Gender = '1',1,0)) AS C13, SUM(IIF(age BETWEEN 15 AND 19 AND Gender = '2',1,0)) AS C14, SUM(IIF(age BETWEEN 20 AND 24 AND Gender = '1',1,0)) AS C15, SUM(IIF(age BETWEEN 20 AND 24 AND Gender = '2',1,0)) AS C16, SUM(IIF(age BETWEEN 25 AND 29 AND Gender = '1',1,0)) AS C17, SUM(IIF(age BETWEEN 25 AND 29 AND Gender = '2',1,0)) AS C18, SUM(IIF(age BETWEEN 30 AND 34 AND Gender = '1',1,0)) AS C19, SUM(IIF(age BETWEEN 30 AND 34 AND Gender = '2',1,0)) AS C20, SUM(IIF(age BETWEEN 35 AND 39 AND Gender = '1',1,0)) AS C21, SUM(IIF(age BETWEEN 35 AND 39 AND Gender = '2',1,0)) AS C22, SUM(IIF(age BETWEEN 40 AND 44 AND Gender = '1',1,0)) AS C23, SUM(IIF(age BETWEEN 40 AND 44 AND Gender = '2',1,0)) AS C24, SUM(IIF(age BETWEEN 45 AND 49 AND Gender = '1',1,0)) AS C25, SUM(IIF(age BETWEEN 45 AND 49 AND Gender = '2',1,0)) AS C26, SUM(IIF(age BETWEEN 50 AND 54 AND Gender = '1',1,0)) AS C27, SUM(IIF(age BETWEEN 50 AND 54 AND Gender = '2',1,0)) AS C28, SUM(IIF(age BETWEEN 55 AND 59 AND Gender = '1',1,0)) AS C29, SUM(IIF(age BETWEEN 55 AND 59 AND Gender = '2',1,0)) AS C30, SUM(IIF(age BETWEEN 60 AND 64 AND Gender = '1',1,0)) AS C31, SUM(IIF(age BETWEEN 60 AND 64 AND Gender = '2',1,0)) AS C32, SUM(IIF(age BETWEEN 65 AND 69 AND Gender = '1',1,0)) AS C33, SUM(IIF(age BETWEEN 65 AND 69 AND Gender = '2',1,0)) AS C34, SUM(IIF(age BETWEEN 70 AND 74 AND Gender = '1',1,0)) AS C35, SUM(IIF(age BETWEEN 70 AND 74 AND Gender = '2',1,0)) AS C36, SUM(IIF(age >=75 AND Gender = '1',1,0)) AS C37, SUM(IIF(age >=75 AND Gender = '2',1,0)) AS C38, SUM(IIF(live<=1,1,0)) AS C39, SUM(IIF(live = 2,1,0)) AS C40, SUM(IIF(live = 3,1,0)) AS C41, SUM(IIF(live = 4,1,0)) AS C42, SUM(IIF(live = 5,1,0)) AS C43, SUM(IIF(live = 6,1,0)) AS C44, SUM(IIF(live = 7,1,0)) AS C45, SUM(IIF(live = 8,1,0)) AS C46, SUM(IIF(live = 9,1,0)) AS C47, SUM(IIF(live = 10,1,0)) AS C48, SUM(IIF(live > 10,1,0)) AS C49 FROM (SELECT p.ID AS pID, g.ID AS gID, DateDiff(\"yyyy\", [Birthdate], Now())+ Int( Format(now(), \"mmdd\") < Format( [Birthdate], \"mmdd\") ) AS age, a.AddrAimag, a.Gender, DateDiff(\"yyyy\", [OnoshDate], NasBarsanOgnoo)+ Int( Format(NasBarsanOgnoo, \"mmdd\") < Format( [OnoshDate], \"mmdd\") ) AS live FROM (((((( ParentGroup p LEFT JOIN IcdGroup1 g ON p.ID = g.ParentID) LEFT JOIN Morphology m ON m.GroupID = g.ID) LEFT JOIN AM7 a2 ON a2.ICD = m.Code) LEFT JOIN AM5 a ON a.RegisterID = a2.RegisterID AND a.ICDCode = a2.ICD) LEFT JOIN (SELECT * FROM ToInfo WHERE ComingFlag = FALSE) AS ToInfo ON ToInfo.RegisterID = a.RegisterID AND ToInfo.FromAimag = a.AddrAimag AND ToInfo.FromSum = a.AddrSum) LEFT JOIN Aimag a1 ON a1.Code = a.AddrAimag) WHERE ToInfo.ID IS NULL AND a.IsLost = FALSE AND a2.ID IS NOT NULL {1} AND DATEVALUE(GerchilsenOgnoo) BETWEEN #{2}# AND #{3}# ORDER BY p.ID) tbl GROUP BY gID) tbl ON tbl.gID = grp.gID ORDER BY pID, gID";
        /// <summary>
        /// Same counting as queryNasology, but rows are Aimag entries under Zone, and cntParent is
        /// the number of Aimag rows in a zone. Records with AddrAimag '20' are keyed as
        /// AddrAimag.AddrSum and the rest by AddrAimag alone, and that key is matched to
        /// Aimag.Code. There is no address filter, so {1} and {2} are the dates. The Int(...) term
        /// is -1 when the Access comparison is true, so a birthday not yet reached subtracts a
        /// year: born 1990-12-01, measured on 2020-06-01, gives 30 - 1 = 29.
        /// </summary>
        string queryAimag = "SELECT pID, grp.gID AS gID, cntParent, pGroup, gGroup, C4,C5,C6,C7,C8,C9,C10,C11,C12,C13,C14,C15,C16,C17,C18,C19,C20,C21,C22,C23,C24,C25,C26,C27,C28,C29,C30,C31,C32,C33,C34,C35,C36,C37,C38, C39, C40, C41, C42, C43,C44,C45,C46,C47,C48, C49, '=SUM(AL{0}:AV{0})' AS C50 " +
                                "FROM (SELECT z.ID AS pID, a.Code AS gID, cnt.cntParent, z.[ZoneName] AS pGroup, a.AimagNer AS gGroup FROM (Aimag a INNER JOIN [Zone] z ON z.ID = a.[ZoneID]) INNER JOIN (SELECT [ZoneID], COUNT(*) AS cntParent FROM Aimag GROUP BY ZoneID) AS cnt ON cnt.[ZoneID] = z.ID) grp LEFT JOIN " +
                                "(SELECT gID, '=SUM(D{0}:E{0})' AS C4, SUM(IIF(Gender = '1',1,0)) AS C5, SUM(IIF(Gender = '2',1,0)) AS C6, SUM(IIF(age BETWEEN 0 AND 4 AND Gender = '1',1,0)) AS C7, SUM(IIF(age BETWEEN 0 AND 4 AND Gender = '2',1,0)) AS C8, SUM(IIF(age BETWEEN 5 AND 9 AND Gender = '1',1,0)) AS C9, SUM(IIF(age BETWEEN 5 AND 9 AND Gender = '2',1,0)) AS C10, SUM(IIF(age BETWEEN 10 AND 14 AND Gender = '1',1,0)) AS C11, SUM(IIF(age BETWEEN 10 AND 14 AND Gender = '2',1,0)) AS C12, SUM(IIF(age BETWEEN 15 AND 19 AND Gender = '1',1,0)) AS C13, SUM(IIF(age BETWEEN 15 AND 19 AND Gender = '2',1,0)) AS C14, SUM(IIF(age BETWEEN 20 AND 24 AND Gender = '1',1,0)) AS C15, SUM(IIF(age BETWEEN 20 AND 24 AND Gender = '2',1,0)) AS C16, SUM(IIF(age BETWEEN 25 AND 29 AND Gender = '1',1,0)) AS C17, SUM(IIF(age BETWEEN 25 AND 29 AND Gender = '2',1,0)) AS C18, SUM(IIF(age BETWEEN 30 AND 34 AND Gender = '1',1,0)) AS C19, SUM(IIF(age BETWEEN 30 AND 34 AND Gender = '2',1,0)) AS C20, SUM(IIF(age BETWEEN 35 AND 39 AND Gender = '1',1,0)) AS C21, SUM(IIF(age BETWEEN 35 AND 39 AND Gender = '2',1,0)) AS C22, SUM(IIF(age BETWEEN 40 AND 44 AND Gender = '1',1,0)) AS C23, SUM(IIF(age BETWEEN 40 AND 44 AND Gender = '2',1,0)) AS C24, SUM(IIF(age BETWEEN 45 AND 49 AND Gender = '1',1,0)) AS C25, SUM(IIF(age BETWEEN 45 AND 49 AND Gender = '2',1,0)) AS C26, SUM(IIF(age BETWEEN 50 AND 54 AND Gender = '1',1,0)) AS C27, SUM(IIF(age BETWEEN 50 AND 54 AND Gender = '2',1,0)) AS C28, SUM(IIF(age BETWEEN 55 AND 59 AND Gender = '1',1,0)) AS C29, SUM(IIF(age BETWEEN 55 AND 59 AND Gender = '2',1,0)) AS C30, SUM(IIF(age BETWEEN 60 AND 64 AND Gender = '1',1,0)) AS C31, SUM(IIF(age BETWEEN 60 AND 64 AND Gender = '2',1,0)) AS C32, SUM(IIF(age BETWEEN 65 AND 69 AND Gender = '1',1,0)) AS C33, SUM(IIF(age BETWEEN 65 AND 69 AND Gender = '2',1,0)) AS C34, SUM(IIF(age BETWEEN 70 AND 74 AND Gender = '1',1,0)) AS C35, SUM(IIF(age BETWEEN 70 AND 74 AND Gender = '2',1,0)) AS C36, SUM(IIF(age >=75 AND Gender = '1',1,0)) AS C37, SUM(IIF(age >=75 AND Gender = '2',1,0)) AS C38, SUM(IIF(live<=1,1,0)) AS C39, SUM(IIF(live = 2,1,0)) AS C40, SUM(IIF(live = 3,1,0)) AS C41, SUM(IIF(live = 4,1,0)) AS C42, SUM(IIF(live = 5,1,0)) AS C43, SUM(IIF(live = 6,1,0)) AS C44, SUM(IIF(live = 7,1,0)) AS C45, SUM(IIF(live = 8,1,0)) AS C46, SUM(IIF(live = 9,1,0)) AS C47, SUM(IIF(live = 10,1,0)) AS C48, SUM(IIF(live > 10,1,0)) AS C49 FROM (SELECT IIF(a.AddrAimag = '20',a.AddrAimag+'.'+a.AddrSum,a.AddrAimag) AS gID, DateDiff(\"yyyy\", [Birthdate], Now())+ Int( Format(now(), \"mmdd\") < Format( [Birthdate], \"mmdd\") ) AS age, a.AddrAimag, a.Gender, DateDiff(\"yyyy\", [OnoshDate], NasBarsanOgnoo)+ Int( Format(NasBarsanOgnoo, \"mmdd\") < Format( [OnoshDate], \"mmdd\") ) AS live FROM (((Morphology m LEFT JOIN AM7 a2 ON a2.ICD = m.Code) LEFT JOIN AM5 a ON a.RegisterID = a2.RegisterID AND a.ICDCode = a2.ICD) LEFT JOIN (SELECT * FROM ToInfo WHERE ComingFlag = FALSE) AS ToInfo ON ToInfo.RegisterID = a.RegisterID AND ToInfo.FromAimag = a.AddrAimag AND ToInfo.FromSum = a.AddrSum) WHERE ToInfo.ID IS NULL AND a.IsLost = FALSE AND a2.ID IS NOT NULL AND DATEVALUE(GerchilsenOgnoo) BETWEEN #{1}# AND #{2}# ) tbl GROUP BY gID) tbl ON tbl.gID = grp.gID ORDER BY pID, gGroup";
        /// <summary>
        /// These four fields are set once by the constructor and read only by EMT3032_Load.
        /// </summary>
        DateTime begin;
        DateTime end;
        string aimag;
        string type;
        /// <summary>
        /// Only stores the report parameters. The query and the workbook are produced when the
        /// form's Load event fires, so nothing runs until the form is shown.
        /// </summary>
        public EMT3032(DateTime begin, DateTime end, string aimag, string type)
        {
            InitializeComponent();
            this.begin = begin;
            this.end = end;
            this.aimag = aimag;
            this.type = type;
        }

        /// <summary>
        /// Disposes the designer container when disposing and it was created, then lets the base
        /// Form release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a fixed-size, centred dialog with a label and a close button, and wires Load to
        /// EMT3032_Load and the button's Click to button1_Click. The label text is set only here,
        /// so it stays the same when Load catches an error.
        /// </summary>
        private void InitializeComponent()
        {
            this.button1 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Image = global::SmartCancerWindows.Properties.Resources.del;
            this.button1.Location = new System.Drawing.Point(143, 25);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(111, 57);
            this.button1.TabIndex = 3;
            this.button1.Text = "Цонхыг хаах";
            this.button1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(64, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(269, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "ТАЙЛАН МЭДЭЭГ АМЖИЛТТАЙ ГАРГАЛАА.";
            // 
            // EMT3032
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(396, 90);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Name = "EMT3032";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ЭМТ-303.2 Хорт хавдрын нас баралтын тайлан";
            this.Load += new System.EventHandler(this.EMT3032_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Chooses a query from type, fills its placeholders and builds the sheet. Any exception
        /// from the query, the row reshaping or Excel ends up in the catch, which shows only its
        /// message; the form stays open either way.
        /// </summary>
        private void EMT3032_Load(object sender, EventArgs e)
        {
            try
            {
                string query = "";
                // Only this exact string selects the per-aimag report. Any other value, null
                // included, gives the per-group report, and aimag is used only in that branch.
                if (type == "Аймгаар")
                {
                    // Passing the literal "{0}" as argument 0 writes the placeholder back into the
                    // text. The row slots in '=SUM(D{0}:E{0})' and '=SUM(AL{0}:AV{0})' therefore
                    // survive this call and are filled per sheet row in GetSummaryReport. The
                    // dates are formatted as yyyy-MM-dd to sit inside the Access #...# date
                    // literals.
                    query = String.Format(queryAimag, "{0}", begin.ToString("yyyy-MM-dd"), end.ToString("yyyy-MM-dd"));
                    GetSummaryReport("Аймгийн нэр", query);
                }
                else
                {
                    String aimagString = String.Empty;
                    // "0" means no address filter, which leaves {1} empty. A null aimag fails at
                    // Contains, and the catch below reports it.
                    if (aimag != "0")
                    {
                        // A value containing a dot is compared with aimag and sum joined by a dot;
                        // otherwise it is compared with the aimag code alone. Single quotes are
                        // doubled so the value stays inside the SQL string literal.
                        if (aimag.Contains("."))
                            aimagString = String.Format(@"AND a.AddrAimag+'.'+a.AddrSum = '{0}'", aimag.Replace("'", "''"));
                        else
                            aimagString = String.Format(@"AND a.AddrAimag = '{0}'", aimag.Replace("'", "''"));
                    }
                    // The filter fills {1} right after "a2.ID IS NOT NULL", which is why it starts
                    // with AND. "{0}" is again kept for the per-row formulas.
                    query = String.Format(queryNasology, "{0}", aimagString, begin.ToString("yyyy-MM-dd"), end.ToString("yyyy-MM-dd"));
                    GetSummaryReport("Өвчний нэршил /ӨОУА-10/", query);
                }
            }
            catch (Exception ex)
            {
                // Only the exception's message reaches the user; no partial workbook is closed
                // here.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Builds the report in a new workbook: fixed header rows 1 to 5, then from row 6 one row
        /// per query row with a bold subtotal row before each parent's children, and a grand-total
        /// row at the end. sumType is the caption for column B. The query rows must keep equal pID
        /// values adjacent, and each parent must have exactly cntParent rows, because subtotal
        /// ranges are computed from cntParent rather than found.
        /// </summary>
        private void GetSummaryReport(String sumType, String query)
        {
            // Excel stays hidden while the workbook is created and is then shown with UserControl
            // set, so the user sees the sheet while it is still being filled.
            xl = new Microsoft.Office.Interop.Excel.Application();
            xl.Visible = false;
            wkb = xl.Workbooks.Add("WorkBook");
            ws = wkb.ActiveSheet;
            xl.Visible = true;
            xl.UserControl = true;
            //1
            ws["A1"].Value = "ЭМТ-303.2 Хорт хавдрын нас баралтын тайлан";
            // The title is merged across A to AR and right-aligned.
            ws["A1:AR1"].Merge();
            ws["A1:AR1"].HorizontalAlignment = XlHAlign.xlHAlignRight;
            //2
            ws.Cells[2, 1] = "М/Д";
            ws.Cells[2, 2] = sumType;
            ws.Cells[2, 3] = "Нас барсан бүгд";
            ws.Cells[2, 4] = "Үүнээс";
            ws.Cells[2, 6] = "Нас баралт нас, хүйсээр";
            // Column 38 is AL, the first years-lived column (C39 in the query).
            ws.Cells[2, 38] = "Оношлогдсоноос хойш амьдарсан хугацаа /жилээр/";
            //3            
            ws.Cells[3, 4] = "Эр-1";
            ws.Cells[3, 5] = "Эм-2";
            ws.Cells[3, 6] = "0-4 нас";
            ws.Cells[3, 8] = "5-9 нас";
            ws.Cells[3, 10] = "10-14 нас";
            ws.Cells[3, 12] = "15-19 нас";
            ws.Cells[3, 14] = "20-24 нас";
            ws.Cells[3, 16] = "25-29 нас";
            ws.Cells[3, 18] = "30-34 нас";
            ws.Cells[3, 20] = "35-39 нас";
            ws.Cells[3, 22] = "40-44 нас";
            ws.Cells[3, 24] = "45-49 нас";
            ws.Cells[3, 26] = "50-54 нас";
            ws.Cells[3, 28] = "55-59 нас";
            ws.Cells[3, 30] = "60-64 нас";
            ws.Cells[3, 32] = "65-69 нас";
            ws.Cells[3, 34] = "70-74 нас";
            ws.Cells[3, 36] = "75< нас";
            ws.Cells[3, 38] = "1 хүртэл";
            ws.Cells[3, 39] = "1-2 жил";
            ws.Cells[3, 40] = "2-3 жил";
            ws.Cells[3, 41] = "3-4 жил";
            ws.Cells[3, 42] = "4-5 жил";
            ws.Cells[3, 43] = "5-6 жил";
            ws.Cells[3, 44] = "6-7 жил";
            ws.Cells[3, 45] = "7-8 жил";
            ws.Cells[3, 46] = "8-9 жил";
            ws.Cells[3, 47] = "9-10 жил";
            ws.Cells[3, 48] = "10<";
            ws.Cells[3, 49] = "Бүгд";
            //4            
            ws.Cells[4, 6] = "1";
            ws.Cells[4, 7] = "2";
            ws.Cells[4, 8] = "1";
            ws.Cells[4, 9] = "2";
            ws.Cells[4, 10] = "1";
            ws.Cells[4, 11] = "2";
            ws.Cells[4, 12] = "1";
            ws.Cells[4, 13] = "2";
            ws.Cells[4, 14] = "1";
            ws.Cells[4, 15] = "2";
            ws.Cells[4, 16] = "1";
            ws.Cells[4, 17] = "2";
            ws.Cells[4, 18] = "1";
            ws.Cells[4, 19] = "2";
            ws.Cells[4, 20] = "1";
            ws.Cells[4, 21] = "2";
            ws.Cells[4, 22] = "1";
            ws.Cells[4, 23] = "2";
            ws.Cells[4, 24] = "1";
            ws.Cells[4, 25] = "2";
            ws.Cells[4, 26] = "1";
            ws.Cells[4, 27] = "2";
            ws.Cells[4, 28] = "1";
            ws.Cells[4, 29] = "2";
            ws.Cells[4, 30] = "1";
            ws.Cells[4, 31] = "2";
            ws.Cells[4, 32] = "1";
            ws.Cells[4, 33] = "2";
            ws.Cells[4, 34] = "1";
            ws.Cells[4, 35] = "2";
            ws.Cells[4, 36] = "1";
            ws.Cells[4, 37] = "2";
            //5            
            ws.Cells[5, 2] = "A";
            ws.Cells[5, 3] = "1";
            ws.Cells[5, 4] = "2";
            ws.Cells[5, 5] = "3";
            ws.Cells[5, 6] = "4";
            ws.Cells[5, 7] = "5";
            ws.Cells[5, 8] = "6";
            ws.Cells[5, 9] = "7";
            ws.Cells[5, 10] = "8";
            ws.Cells[5, 11] = "9";
            ws.Cells[5, 12] = "10";
            ws.Cells[5, 13] = "11";
            ws.Cells[5, 14] = "12";
            ws.Cells[5, 15] = "13";
            ws.Cells[5, 16] = "14";
            ws.Cells[5, 17] = "15";
            ws.Cells[5, 18] = "16";
            ws.Cells[5, 19] = "17";
            ws.Cells[5, 20] = "18";
            ws.Cells[5, 21] = "19";
            ws.Cells[5, 22] = "20";
            ws.Cells[5, 23] = "21";
            ws.Cells[5, 24] = "22";
            ws.Cells[5, 25] = "23";
            ws.Cells[5, 26] = "24";
            ws.Cells[5, 27] = "25";
            ws.Cells[5, 28] = "26";
            ws.Cells[5, 29] = "27";
            ws.Cells[5, 30] = "28";
            ws.Cells[5, 31] = "29";
            ws.Cells[5, 32] = "30";
            ws.Cells[5, 33] = "31";
            ws.Cells[5, 34] = "32";
            ws.Cells[5, 35] = "33";
            ws.Cells[5, 36] = "34";
            ws.Cells[5, 37] = "35";
            ws.Cells[5, 38] = "36";
            ws.Cells[5, 39] = "37";
            ws.Cells[5, 40] = "38";
            ws.Cells[5, 41] = "39";
            ws.Cells[5, 42] = "40";
            ws.Cells[5, 43] = "41";
            ws.Cells[5, 44] = "42";
            ws.Cells[5, 45] = "43";
            ws.Cells[5, 46] = "44";
            ws.Cells[5, 47] = "45";
            ws.Cells[5, 48] = "46";
            ws.Cells[5, 49] = "47";

            //Merge            
            String mergeArr = @"A2:A5, B2:B4, C2:C4, D2:E2, D3:D4, E3:E4, F2:AK2, AL2:AW2, AL3:AL4, AM3:AM4, AN3:AN4, AO3:AO4, AP3:AP4, AR3:AR4, AS3:AS4, AT3:AT4, AU3:AU4, AV3:AV4, AW3:AW4, F3:G3, H3:I3, J3:K3, L3:M3, N3:O3, P3:Q3, R3:S3, T3:U3, V3:W3, X3:Y3, Z3:AA3, AB3:AC3, AD3:AE3, AF3:AG3, AH3:AI3, AJ3:AK3";
            // Each address in the list is merged on its own. This covers column A over rows 2 to
            // 5, the captions over D:E, F:AK and AL:AW, each age band pair in row 3, and the
            // single columns over rows 3 and 4.
            foreach (var item in mergeArr.Trim().Split(','))
            {
                ws[item].Merge();
            }
            // Together with the list, this makes every column from AL to AW one cell over rows 3
            // and 4.
            ws["AQ3:AQ4"].Merge();
            //RotateText
            String rotateArr = @"A2:A5, F3:AK3, AL3:AW4";
            // Orientation 90 turns the text vertical for column A's caption, the age band row and
            // the years-lived captions, which keeps those columns narrow.
            foreach (var item in rotateArr.Trim().Split(','))
            {
                ws[item].Orientation = 90;
            }

            // Sheet-wide alignment and font size are set before the range-specific settings below,
            // so those later settings win.
            ws.Cells.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            // Row heights are raised relative to their current values rather than set outright.
            ws["A2:AR2"].RowHeight += 8;
            ws["A3:AR3"].RowHeight += 25;
            ws["F3:AG3"].WrapText = true;
            ws["A2:A5"].VerticalAlignment = XlVAlign.xlVAlignCenter;
            ws["B2:B4"].VerticalAlignment = XlVAlign.xlVAlignCenter;
            ws["C2:C4"].VerticalAlignment = XlVAlign.xlVAlignCenter;
            ws["D3:E4"].VerticalAlignment = XlVAlign.xlVAlignCenter;
            ws.Cells.Font.Size = 9;
            ws["A1:AR1"].Font.Size = 14;
            ws["A1:AR1"].Font.Bold = true;
            // F to K take AB's width for now; after AutoFit their width is set again.
            ws["F5:K5"].ColumnWidth = ws["AB5"].ColumnWidth;
            ws["AL2:AW2"].ShrinkToFit = true;
            ws["AL2:AW2"].WrapText = true;
            // Runs after the size 14 set above, so the title row ends at size 11.
            ws["A1:AV1"].Font.Size = 11;
            ws["C2:C4"].ColumnWidth = 5.43;
            ws["C2:C4"].WrapText = true;
            // Thin borders go around the header block A2:AW5. The data block gets its own borders
            // at the end, once its last row is known.
            ws["A2:AW5"].Borders.Weight = XlBorderWeight.xlThin;

            // Global.Connect.SelectTable runs the finished query, whose columns come back as pID,
            // gID, cntParent, pGroup, gGroup and C4 to C50.
            DataTable dtCertainGroup = Global.Connect.SelectTable(query);
            // The clone copies only the schema. Dropping pID, pGroup and cntParent leaves gID,
            // gGroup and C4 to C50, which map one to one onto sheet columns A, B and C to AW (49
            // columns). Cn lands in column n - 1, so C39 goes to AL and C50 to AW.
            DataTable dtCertainGroup1 = dtCertainGroup.Clone();
            dtCertainGroup1.Columns.Remove("pID");
            dtCertainGroup1.Columns.Remove("pGroup");
            dtCertainGroup1.Columns.Remove("cntParent");
            // Types are loosened to object because the clone keeps the query's column types, while
            // subtotal rows put the parent name in gID and SUM formula text in the count columns.
            // ADO.NET allows the change only while the table has no rows, which holds here.
            dtCertainGroup1.Columns["gID"].DataType = typeof(object);
            dtCertainGroup1.Columns["C4"].DataType = typeof(object);
            dtCertainGroup1.Columns["C5"].DataType = typeof(object);
            dtCertainGroup1.Columns["C6"].DataType = typeof(object);
            dtCertainGroup1.Columns["C7"].DataType = typeof(object);
            dtCertainGroup1.Columns["C8"].DataType = typeof(object);
            dtCertainGroup1.Columns["C9"].DataType = typeof(object);
            dtCertainGroup1.Columns["C10"].DataType = typeof(object);
            dtCertainGroup1.Columns["C11"].DataType = typeof(object);
            dtCertainGroup1.Columns["C12"].DataType = typeof(object);
            dtCertainGroup1.Columns["C13"].DataType = typeof(object);
            dtCertainGroup1.Columns["C14"].DataType = typeof(object);
            dtCertainGroup1.Columns["C15"].DataType = typeof(object);
            dtCertainGroup1.Columns["C16"].DataType = typeof(object);
            dtCertainGroup1.Columns["C17"].DataType = typeof(object);
            dtCertainGroup1.Columns["C18"].DataType = typeof(object);
            dtCertainGroup1.Columns["C19"].DataType = typeof(object);
            dtCertainGroup1.Columns["C20"].DataType = typeof(object);
            dtCertainGroup1.Columns["C21"].DataType = typeof(object);
            dtCertainGroup1.Columns["C22"].DataType = typeof(object);
            dtCertainGroup1.Columns["C23"].DataType = typeof(object);
            dtCertainGroup1.Columns["C24"].DataType = typeof(object);
            dtCertainGroup1.Columns["C25"].DataType = typeof(object);
            dtCertainGroup1.Columns["C26"].DataType = typeof(object);
            dtCertainGroup1.Columns["C27"].DataType = typeof(object);
            dtCertainGroup1.Columns["C28"].DataType = typeof(object);
            dtCertainGroup1.Columns["C29"].DataType = typeof(object);
            dtCertainGroup1.Columns["C30"].DataType = typeof(object);
            dtCertainGroup1.Columns["C31"].DataType = typeof(object);
            dtCertainGroup1.Columns["C32"].DataType = typeof(object);
            dtCertainGroup1.Columns["C33"].DataType = typeof(object);
            dtCertainGroup1.Columns["C34"].DataType = typeof(object);
            dtCertainGroup1.Columns["C35"].DataType = typeof(object);
            dtCertainGroup1.Columns["C36"].DataType = typeof(object);
            dtCertainGroup1.Columns["C37"].DataType = typeof(object);
            dtCertainGroup1.Columns["C38"].DataType = typeof(object);
            dtCertainGroup1.Columns["C39"].DataType = typeof(object);
            dtCertainGroup1.Columns["C40"].DataType = typeof(object);
            dtCertainGroup1.Columns["C41"].DataType = typeof(object);
            dtCertainGroup1.Columns["C42"].DataType = typeof(object);
            dtCertainGroup1.Columns["C43"].DataType = typeof(object);
            dtCertainGroup1.Columns["C44"].DataType = typeof(object);
            dtCertainGroup1.Columns["C45"].DataType = typeof(object);
            dtCertainGroup1.Columns["C46"].DataType = typeof(object);
            dtCertainGroup1.Columns["C47"].DataType = typeof(object);
            dtCertainGroup1.Columns["C48"].DataType = typeof(object);
            dtCertainGroup1.Columns["C49"].DataType = typeof(object);
            dtCertainGroup1.Columns["C50"].DataType = typeof(object);
            // Reading Rows[0] means an empty result throws here, and the Load handler shows the
            // message. pID and cntParent must fit in Int16. pIDTemp holds the parent of the block
            // being written.
            int pIDTemp = Convert.ToInt16(dtCertainGroup.Rows[0]["pID"]);
            DataRow row = dtCertainGroup.Rows[0];
            DataRow newRow = dtCertainGroup1.NewRow();
            newRow["gID"] = row["pGroup"];
            // The first subtotal sits at sheet row 6, table index 0, so its children take rows 7
            // to cntParent + 6. With cntParent 3, each formula sums rows 7 to 9, for example
            // =SUM(C7:C9) for C4.
            newRow["C4"] = String.Format("=SUM(C7:C{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C5"] = String.Format("=SUM(D7:D{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C6"] = String.Format("=SUM(E7:E{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C7"] = String.Format("=SUM(F7:F{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C8"] = String.Format("=SUM(G7:G{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C9"] = String.Format("=SUM(H7:H{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C10"] = String.Format("=SUM(I7:I{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C11"] = String.Format("=SUM(J7:J{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C12"] = String.Format("=SUM(K7:K{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C13"] = String.Format("=SUM(L7:L{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C14"] = String.Format("=SUM(M7:M{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C15"] = String.Format("=SUM(N7:N{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C16"] = String.Format("=SUM(O7:O{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C17"] = String.Format("=SUM(P7:P{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C18"] = String.Format("=SUM(Q7:Q{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C19"] = String.Format("=SUM(R7:R{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C20"] = String.Format("=SUM(S7:S{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C21"] = String.Format("=SUM(T7:T{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C22"] = String.Format("=SUM(U7:U{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C23"] = String.Format("=SUM(V7:V{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C24"] = String.Format("=SUM(W7:W{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C25"] = String.Format("=SUM(X7:X{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C26"] = String.Format("=SUM(Y7:Y{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C27"] = String.Format("=SUM(Z7:Z{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C28"] = String.Format("=SUM(AA7:AA{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C29"] = String.Format("=SUM(AB7:AB{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C30"] = String.Format("=SUM(AC7:AC{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C31"] = String.Format("=SUM(AD7:AD{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C32"] = String.Format("=SUM(AE7:AE{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C33"] = String.Format("=SUM(AF7:AF{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C34"] = String.Format("=SUM(AG7:AG{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C35"] = String.Format("=SUM(AH7:AH{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C36"] = String.Format("=SUM(AI7:AI{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C37"] = String.Format("=SUM(AJ7:AJ{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C38"] = String.Format("=SUM(AK7:AK{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C39"] = String.Format("=SUM(AL7:AL{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C40"] = String.Format("=SUM(AM7:AM{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C41"] = String.Format("=SUM(AN7:AN{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C42"] = String.Format("=SUM(AO7:AO{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C43"] = String.Format("=SUM(AP7:AP{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C44"] = String.Format("=SUM(AQ7:AQ{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C45"] = String.Format("=SUM(AR7:AR{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C46"] = String.Format("=SUM(AS7:AS{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C47"] = String.Format("=SUM(AT7:AT{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C48"] = String.Format("=SUM(AU7:AU{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C49"] = String.Format("=SUM(AV7:AV{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            newRow["C50"] = String.Format("=SUM(AW7:AW{0})", Convert.ToInt16(dtCertainGroup.Rows[0]["cntParent"]) + 6);
            dtCertainGroup1.Rows.Add(newRow);

            // Walks the query rows in order. Table index k is written to sheet row k + 6, so
            // Rows.Count + 6 read before an Add is the sheet row of the row about to be added.
            for (int i = 0; i < dtCertainGroup.Rows.Count; i++)
            {
                row = dtCertainGroup.Rows[i];
                // A change of pID starts a new block, and its subtotal row is added first. The
                // first block's subtotal was added before the loop, so this test is false for i =
                // 0.
                if (Convert.ToInt16(dtCertainGroup.Rows[i]["pID"]) != pIDTemp)
                {
                    newRow = dtCertainGroup1.NewRow();
                    newRow["gID"] = row["pGroup"];
                    // The subtotal's own sheet row is Rows.Count + 6 and its children follow it
                    // directly, so the range starts at Rows.Count + 7 and ends cntParent rows
                    // later. For example, after a subtotal and 3 children, Rows.Count is 4, the
                    // new subtotal lands on row 10, and with cntParent 2 it sums rows 11 to 12.
                    newRow["C4"] = String.Format("=SUM(C{1}:C{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C5"] = String.Format("=SUM(D{1}:D{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C6"] = String.Format("=SUM(E{1}:E{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C7"] = String.Format("=SUM(F{1}:F{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C8"] = String.Format("=SUM(G{1}:G{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C9"] = String.Format("=SUM(H{1}:H{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C10"] = String.Format("=SUM(I{1}:I{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C11"] = String.Format("=SUM(J{1}:J{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C12"] = String.Format("=SUM(K{1}:K{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C13"] = String.Format("=SUM(L{1}:L{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C14"] = String.Format("=SUM(M{1}:M{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C15"] = String.Format("=SUM(N{1}:N{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C16"] = String.Format("=SUM(O{1}:O{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C17"] = String.Format("=SUM(P{1}:P{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C18"] = String.Format("=SUM(Q{1}:Q{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C19"] = String.Format("=SUM(R{1}:R{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C20"] = String.Format("=SUM(S{1}:S{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C21"] = String.Format("=SUM(T{1}:T{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C22"] = String.Format("=SUM(U{1}:U{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C23"] = String.Format("=SUM(V{1}:V{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C24"] = String.Format("=SUM(W{1}:W{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C25"] = String.Format("=SUM(X{1}:X{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C26"] = String.Format("=SUM(Y{1}:Y{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C27"] = String.Format("=SUM(Z{1}:Z{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C28"] = String.Format("=SUM(AA{1}:AA{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C29"] = String.Format("=SUM(AB{1}:AB{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C30"] = String.Format("=SUM(AC{1}:AC{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C31"] = String.Format("=SUM(AD{1}:AD{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C32"] = String.Format("=SUM(AE{1}:AE{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C33"] = String.Format("=SUM(AF{1}:AF{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C34"] = String.Format("=SUM(AG{1}:AG{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C35"] = String.Format("=SUM(AH{1}:AH{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C36"] = String.Format("=SUM(AI{1}:AI{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C37"] = String.Format("=SUM(AJ{1}:AJ{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C38"] = String.Format("=SUM(AK{1}:AK{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C39"] = String.Format("=SUM(AL{1}:AL{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C40"] = String.Format("=SUM(AM{1}:AM{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C41"] = String.Format("=SUM(AN{1}:AN{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C42"] = String.Format("=SUM(AO{1}:AO{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C43"] = String.Format("=SUM(AP{1}:AP{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C44"] = String.Format("=SUM(AQ{1}:AQ{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C45"] = String.Format("=SUM(AR{1}:AR{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C46"] = String.Format("=SUM(AS{1}:AS{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C47"] = String.Format("=SUM(AT{1}:AT{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C48"] = String.Format("=SUM(AU{1}:AU{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C49"] = String.Format("=SUM(AV{1}:AV{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    newRow["C50"] = String.Format("=SUM(AW{1}:AW{0})", dtCertainGroup1.Rows.Count + 6 + Convert.ToInt16(dtCertainGroup.Rows[i]["cntParent"]), dtCertainGroup1.Rows.Count + 7);
                    // gGroup is left null on subtotal rows, and that null is what later marks them
                    // as subtotals.
                    pIDTemp = Convert.ToInt16(dtCertainGroup.Rows[i]["pID"]);
                    dtCertainGroup1.Rows.Add(newRow);
                }
                // Every query row becomes one child row. gGroup and the counts are copied as they
                // are, including nulls for groups that had no matching records.
                newRow = dtCertainGroup1.NewRow();
                newRow["gID"] = row["gID"];
                newRow["gGroup"] = row["gGroup"];
                newRow["C4"] = row["C4"];
                // Fills the row slot of '=SUM(D{0}:E{0})' with this row's sheet row, giving
                // =SUM(D7:E7) for the first child. When the group had no matching records, C4 is
                // DBNull, whose text is empty, so the cell stays empty.
                newRow["C4"] = String.Format(newRow["C4"].ToString(), dtCertainGroup1.Rows.Count + 6);
                newRow["C5"] = row["C5"];
                newRow["C6"] = row["C6"];
                newRow["C7"] = row["C7"];
                newRow["C8"] = row["C8"];
                newRow["C9"] = row["C9"];
                newRow["C10"] = row["C10"];
                newRow["C11"] = row["C11"];
                newRow["C12"] = row["C12"];
                newRow["C13"] = row["C13"];
                newRow["C14"] = row["C14"];
                newRow["C15"] = row["C15"];
                newRow["C16"] = row["C16"];
                newRow["C17"] = row["C17"];
                newRow["C18"] = row["C18"];
                newRow["C19"] = row["C19"];
                newRow["C20"] = row["C20"];
                newRow["C21"] = row["C21"];
                newRow["C22"] = row["C22"];
                newRow["C23"] = row["C23"];
                newRow["C24"] = row["C24"];
                newRow["C25"] = row["C25"];
                newRow["C26"] = row["C26"];
                newRow["C27"] = row["C27"];
                newRow["C28"] = row["C28"];
                newRow["C29"] = row["C29"];
                newRow["C30"] = row["C30"];
                newRow["C31"] = row["C31"];
                newRow["C32"] = row["C32"];
                newRow["C33"] = row["C33"];
                newRow["C34"] = row["C34"];
                newRow["C35"] = row["C35"];
                newRow["C36"] = row["C36"];
                newRow["C37"] = row["C37"];
                newRow["C38"] = row["C38"];
                newRow["C39"] = row["C39"];
                newRow["C40"] = row["C40"];
                newRow["C41"] = row["C41"];
                newRow["C42"] = row["C42"];
                newRow["C43"] = row["C43"];
                newRow["C44"] = row["C44"];
                newRow["C45"] = row["C45"];
                newRow["C46"] = row["C46"];
                newRow["C47"] = row["C47"];
                newRow["C48"] = row["C48"];
                newRow["C49"] = row["C49"];
                newRow["C50"] = row["C50"];
                // C50 always carries the template, because the outer SELECT supplies it even for
                // groups without records. Each child row therefore gets =SUM(ALn:AVn) for its own
                // row n.
                newRow["C50"] = String.Format(newRow["C50"].ToString(), dtCertainGroup1.Rows.Count + 6);
                dtCertainGroup1.Rows.Add(newRow);
            }

            // One extra array row is kept at the bottom for the grand total. The array is written
            // to the sheet in a single Value2 assignment rather than cell by cell.
            Object[,] values = new Object[dtCertainGroup1.Rows.Count + 1, dtCertainGroup1.Columns.Count];
            //for loops to initialize this 2D array 
            int rowIndex = 0;
            for (; rowIndex < dtCertainGroup1.Rows.Count; rowIndex++)
            {
                for (var j = 0; j < dtCertainGroup1.Columns.Count; j++)
                {
                    values[rowIndex, j] = dtCertainGroup1.Rows[rowIndex][j];
                }
            }
            // lastRow is the grand-total row. Data occupies rows 6 to Rows.Count + 5, so with 7
            // table rows the data fills 6 to 12 and lastRow is 13.
            int lastRow = dtCertainGroup1.Rows.Count + 6;
            // The target range runs from A6 to the last table column at row Rows.Count + 6. That
            // matches values exactly: Rows.Count + 1 rows high and as wide as the table.
            string columnName = Global.GetColumnName(dtCertainGroup1.Columns.Count);
            string columnRange = columnName + lastRow;
            // rowIndex equals Rows.Count after the copy loop. Column A of the grand-total row gets
            // Rows.Count + 1, and column B gets a caption.
            values[rowIndex, 0] = rowIndex + 1;
            values[rowIndex, 1] = "Бүгд: ";
            for (int j = 2; j < dtCertainGroup1.Columns.Count; j++)
            {
                values[rowIndex, j] = "=SUM(" + Global.GetColumnName(j + 1) + "6:" + Global.GetColumnName(j + 1) + (dtCertainGroup1.Rows.Count + 5) + ")";
            }
            ws["A6:" + columnRange].Value2 = values;
            // Covers the data rows and the grand-total row in column B.
            ws[String.Format("B6:B{0}", lastRow)].VerticalAlignment = XlVAlign.xlVAlignCenter;
            // The range runs down to the grand-total row at lastRow.
            ws[String.Format("B6:B{0}", lastRow)].HorizontalAlignment = XlHAlign.xlHAlignLeft;

            // Gathers the sheet rows of all subtotal rows into one SUM, starting with row 6, which
            // always holds the first subtotal.
            String formula = @"=SUM(AQ6";
            for (int i = 0; i < dtCertainGroup1.Rows.Count; i++)
            {
                // Subtotal rows are recognised by an empty gGroup, since DBNull gives an empty
                // string. A child row whose gGroup is empty text is treated the same way.
                if (dtCertainGroup1.Rows[i]["gGroup"].ToString() == String.Empty)
                {
                    // The parent name spans A and B, and the whole row up to AW is bold.
                    String range = String.Format("A{0}:B{0}", (i + 6));
                    ws[range].Merge();
                    range = String.Format("A{0}:AW{0}", (i + 6));
                    ws[range].Font.Bold = true;
                    // Row 6 is already at the start of the formula, so index 0 is not appended
                    // again.
                    if (i > 0)
                    {
                        formula += String.Format(", AQ{0}", i + 6);
                    }
                }
            }
            formula += ")";
            // AQ only marks where the column letter goes. Replacing it with {0} gives a template
            // such as =SUM({0}6, {0}10).
            formula = formula.Replace("AQ", "{0}");
            // Writes the template into lastRow for columns 3 to the last (C to AW), for example
            // =SUM(D6, D10) for column D. After this, those cells of the grand-total row hold the
            // sum of the subtotal rows only.
            for (int i = 3; i <= dtCertainGroup1.Columns.Count; i++)
            {
                ws[Global.GetColumnName(i) + lastRow].Value = String.Format(formula, Global.GetColumnName(i));
            }
            // AutoFit runs once the data is in place. The fixed widths set after it override it
            // for F to K, B and C.
            ws.Columns.AutoFit();
            ws["F5:K5"].ColumnWidth = 2;
            ws["B1"].ColumnWidth = 30;
            // Wrapping in A and B lets long group names fit within the fixed width of 30 given to
            // column B.
            ws["A1:" + "B" + lastRow].WrapText = true;
            ws["C1"].ColumnWidth = 5.5;
            // Column AW, which sums the years-lived columns of each row, is made bold.
            ws["AW6:AW" + lastRow].Font.Bold = true;
            // The grand-total row is made bold across its full width.
            ws[String.Format("A{0}:AW{0}", lastRow)].Font.Bold = true;
            ws["B6:B" + lastRow].HorizontalAlignment = XlHAlign.xlHAlignLeft;
            // Thin borders go around the whole data block, including the grand-total row.
            ws["A6:AW" + lastRow].Borders.Weight = XlBorderWeight.xlThin;
        }

        /// <summary>
        /// Only closes this dialog; the Excel workbook stays open with the report.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
