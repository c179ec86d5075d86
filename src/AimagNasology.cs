/*
 * Builds an Excel sheet that counts records for each IcdGroup1 row across 30 AddrAimag-based
 * columns, using one of four Access SQL queries chosen by the form's title. The constructor stores
 * the title and the date range. The Load event, wired in InitializeComponent, matches the title,
 * fills any date placeholders in that query, and passes it to GetSummaryReport. That method starts
 * Excel, writes a fixed four-row header, runs the query through Global.Connect.SelectTable, and
 * writes the rows plus a totals row as one array from A6. Each query's '{0}' survives until
 * GetSummaryReport fills it with the sheet row number.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using SmartCancerWindows.Properties;

namespace SmartCancerWindows.Forms.CrystalForms
{
    /// <summary>
    /// All four query strings share one SELECT list. C1 to C22 (there is no C20) count joined
    /// records by AddrAimag, and C23 to C31 split AddrAimag '20' by AddrSum, so a '20' record with
    /// AddrSum '3' lands in C25. IcdGroup1 is on the left of both LEFT JOINs, so a group with no
    /// match still returns a row: its IIF tests see NULL and add 0. Tomyo is a literal Excel
    /// formula with '{0}' standing for the row.
    /// </summary>
    public class AimagNasology : Form
    {
        //query to show report
        string QueryAM5 = "SELECT i.ID, i.GroupName, SUM(IIF(AddrAimag = '1',1,0)) AS C1, SUM(IIF(AddrAimag = '2',1,0)) AS C2, SUM(IIF(AddrAimag = '3',1,0)) AS C3, SUM(IIF(AddrAimag = '4',1,0)) AS C4, SUM(IIF(AddrAimag = '5',1,0)) AS C5, SUM(IIF(AddrAimag = '6',1,0)) AS C6,SUM(IIF(AddrAimag = '7',1,0)) AS C7, SUM(IIF(AddrAimag = '8',1,0)) AS C8, SUM(IIF(AddrAimag = '9',1,0)) AS C9, SUM(IIF(AddrAimag = '10',1,0)) AS C10, SUM(IIF(AddrAimag = '11',1,0)) AS C11, SUM(IIF(AddrAimag = '12',1,0)) AS C12, SUM(IIF(AddrAimag = '13',1,0)) AS C13, SUM(IIF(AddrAimag = '14',1,0)) AS C14, SUM(IIF(AddrAimag = '15',1,0)) AS C15, SUM(IIF(AddrAimag = '16',1,0)) AS C16, SUM(IIF(AddrAimag = '17',1,0)) AS C17, SUM(IIF(AddrAimag = '18',1,0)) AS C18, SUM(IIF(AddrAimag = '19',1,0)) AS C19, SUM(IIF(AddrAimag = '21',1,0)) AS C21, SUM(IIF(AddrAimag = '22',1,0)) AS C22, SUM(IIF(AddrAimag+'.'+AddrSum = '20.1',1,0)) AS C23, SUM(IIF(AddrAimag+'.'+AddrSum = '20.2',1,0)) AS C24, SUM(IIF(AddrAimag+'.'+AddrSum = '20.3',1,0)) AS C25, SUM(IIF(AddrAimag+'.'+AddrSum = '20.4',1,0)) AS C26, SUM(IIF(AddrAimag+'.'+AddrSum = '20.5',1,0)) AS C27, SUM(IIF(AddrAimag+'.'+AddrSum = '20.6',1,0)) AS C28, SUM(IIF(AddrAimag+'.'+AddrSum = '20.7',1,0)) AS C29, SUM(IIF(AddrAimag+'.'+AddrSum = '20.8',1,0)) AS C30, SUM(IIF(AddrAimag+'.'+AddrSum = '20.9',1,0)) AS C31, '=SUM(C{0}:AF{0})' AS Tomyo " +
            " FROM (IcdGroup1 i LEFT JOIN Morphology m ON i.ID = m.GroupID) LEFT JOIN (SELECT * FROM AM5 WHERE IsAM5 = TRUE) a " +
            "ON a.ICDCode = m.Code " +
            "GROUP BY i.ID, i.GroupName";
        /// <summary>
        /// Keeps AM5 records that have an AM7 row with the same RegisterID and ICD code. ToInfo
        /// rows with ComingFlag FALSE are left-joined on RegisterID, aimag and sum, so the '{1}'
        /// slot can test ToInfo.ID. '{1}' must receive a whole WHERE clause before the query runs.
        /// </summary>
        string QueryAM7 = "SELECT i.ID, i.GroupName, SUM(IIF(AddrAimag = '1',1,0)) AS C1, SUM(IIF(AddrAimag = '2',1,0)) AS C2, SUM(IIF(AddrAimag = '3',1,0)) AS C3, SUM(IIF(AddrAimag = '4',1,0)) AS C4, SUM(IIF(AddrAimag = '5',1,0)) AS C5, SUM(IIF(AddrAimag = '6',1,0)) AS C6,SUM(IIF(AddrAimag = '7',1,0)) AS C7, SUM(IIF(AddrAimag = '8',1,0)) AS C8, SUM(IIF(AddrAimag = '9',1,0)) AS C9, SUM(IIF(AddrAimag = '10',1,0)) AS C10, SUM(IIF(AddrAimag = '11',1,0)) AS C11, SUM(IIF(AddrAimag = '12',1,0)) AS C12, SUM(IIF(AddrAimag = '13',1,0)) AS C13, SUM(IIF(AddrAimag = '14',1,0)) AS C14, SUM(IIF(AddrAimag = '15',1,0)) AS C15, SUM(IIF(AddrAimag = '16',1,0)) AS C16, SUM(IIF(AddrAimag = '17',1,0)) AS C17, SUM(IIF(AddrAimag = '18',1,0)) AS C18, SUM(IIF(AddrAimag = '19',1,0)) AS C19, SUM(IIF(AddrAimag = '21',1,0)) AS C21, SUM(IIF(AddrAimag = '22',1,0)) AS C22, SUM(IIF(AddrAimag+'.'+AddrSum = '20.1',1,0)) AS C23, SUM(IIF(AddrAimag+'.'+AddrSum = '20.2',1,0)) AS C24, SUM(IIF(AddrAimag+'.'+AddrSum = '20.3',1,0)) AS C25, SUM(IIF(AddrAimag+'.'+AddrSum = '20.4',1,0)) AS C26, SUM(IIF(AddrAimag+'.'+AddrSum = '20.5',1,0)) AS C27, SUM(IIF(AddrAimag+'.'+AddrSum = '20.6',1,0)) AS C28, SUM(IIF(AddrAimag+'.'+AddrSum = '20.7',1,0)) AS C29, SUM(IIF(AddrAimag+'.'+AddrSum = '20.8',1,0)) AS C30, SUM(IIF(AddrAimag+'.'+AddrSum = '20.9',1,0)) AS C31, '=SUM(C{0}:AF{0})' AS Tomyo " +
                    " FROM (IcdGroup1 i LEFT JOIN Morphology m ON i.ID = m.GroupID) LEFT JOIN (SELECT * FROM (AM5 LEFT JOIN (SELECT * FROM ToInfo WHERE ComingFlag = FALSE) AS ToInfo ON ToInfo.RegisterID = AM5.RegisterID AND ToInfo.FromAimag = AM5.AddrAimag AND ToInfo.FromSum = AM5.AddrSum) INNER JOIN AM7 ON AM5.RegisterID = AM7.RegisterID AND AM5.ICDCode = AM7.ICD {1}) a " +
                    "ON a.ICDCode = m.Code " +
            "GROUP BY i.ID, i.GroupName";
        /// <summary>
        /// Counts AM5 records that have no AM7 match, are not lost, and have no ComingFlag FALSE
        /// ToInfo row for the same aimag and sum. Each exclusion works by testing a left-joined ID
        /// for NULL. Only '{0}' appears, so the text is passed on unformatted.
        /// </summary>
        string QueryHyanalt = "SELECT i.ID, i.GroupName, SUM(IIF(AddrAimag = '1',1,0)) AS C1, SUM(IIF(AddrAimag = '2',1,0)) AS C2, SUM(IIF(AddrAimag = '3',1,0)) AS C3, SUM(IIF(AddrAimag = '4',1,0)) AS C4, SUM(IIF(AddrAimag = '5',1,0)) AS C5, SUM(IIF(AddrAimag = '6',1,0)) AS C6,SUM(IIF(AddrAimag = '7',1,0)) AS C7, SUM(IIF(AddrAimag = '8',1,0)) AS C8, SUM(IIF(AddrAimag = '9',1,0)) AS C9, SUM(IIF(AddrAimag = '10',1,0)) AS C10, SUM(IIF(AddrAimag = '11',1,0)) AS C11, SUM(IIF(AddrAimag = '12',1,0)) AS C12, SUM(IIF(AddrAimag = '13',1,0)) AS C13, SUM(IIF(AddrAimag = '14',1,0)) AS C14, SUM(IIF(AddrAimag = '15',1,0)) AS C15, SUM(IIF(AddrAimag = '16',1,0)) AS C16, SUM(IIF(AddrAimag = '17',1,0)) AS C17, SUM(IIF(AddrAimag = '18',1,0)) AS C18, SUM(IIF(AddrAimag = '19',1,0)) AS C19, SUM(IIF(AddrAimag = '21',1,0)) AS C21, SUM(IIF(AddrAimag = '22',1,0)) AS C22, SUM(IIF(AddrAimag+'.'+AddrSum = '20.1',1,0)) AS C23, SUM(IIF(AddrAimag+'.'+AddrSum = '20.2',1,0)) AS C24, SUM(IIF(AddrAimag+'.'+AddrSum = '20.3',1,0)) AS C25, SUM(IIF(AddrAimag+'.'+AddrSum = '20.4',1,0)) AS C26, SUM(IIF(AddrAimag+'.'+AddrSum = '20.5',1,0)) AS C27, SUM(IIF(AddrAimag+'.'+AddrSum = '20.6',1,0)) AS C28, SUM(IIF(AddrAimag+'.'+AddrSum = '20.7',1,0)) AS C29, SUM(IIF(AddrAimag+'.'+AddrSum = '20.8',1,0)) AS C30, SUM(IIF(AddrAimag+'.'+AddrSum = '20.9',1,0)) AS C31, '=SUM(C{0}:AF{0})' AS Tomyo " +
        " FROM (IcdGroup1 i LEFT JOIN Morphology m ON i.ID = m.GroupID) LEFT JOIN (SELECT AM5.AddrAimag, AM5.AddrSum, AM5.ICDCode FROM (AM5 LEFT JOIN AM7 ON AM5.RegisterID = AM7.RegisterID AND AM5.ICDCode = AM7.ICD) LEFT JOIN (SELECT * FROM ToInfo WHERE ComingFlag = FALSE) ToInfo ON AM5.RegisterID = ToInfo.RegisterID AND AM5.AddrAimag = ToInfo.FromAimag AND AM5.AddrSum = ToInfo.FromSum WHERE AM7.ID IS NULL AND IsLost = False AND ToInfo.ID IS NULL) a " +
        "ON a.ICDCode = m.Code " +
"GROUP BY i.ID, i.GroupName";
        /// <summary>
        /// The inner SELECT builds flags for each record. InTime is 1, 2 or 0 from GerchilsenOgnoo.
        /// InTime1 and InTime2 test the outgoing and incoming ToDate, InTime3 the loss date, and
        /// InTime4 and InTime5 MedeelsenOgnoo. The outer WHERE keeps non-AM5 records reported
        /// outside the range whose InTime is not 0 and whose loss, if any, falls inside it. Their
        /// InTime1/InTime2 pair must be 1/1 or NULL/0, or InTime2 must be NULL with InTime1 not 0.
        /// '{1}' and '{2}' are the range ends between '#' marks.
        /// </summary>
        string QueryUmnuhOn = "SELECT i.ID, i.GroupName, SUM(IIF(AddrAimag = '1',1,0)) AS C1, SUM(IIF(AddrAimag = '2',1,0)) AS C2, SUM(IIF(AddrAimag = '3',1,0)) AS C3, SUM(IIF(AddrAimag = '4',1,0)) AS C4, SUM(IIF(AddrAimag = '5',1,0)) AS C5, SUM(IIF(AddrAimag = '6',1,0)) AS C6,SUM(IIF(AddrAimag = '7',1,0)) AS C7, SUM(IIF(AddrAimag = '8',1,0)) AS C8, SUM(IIF(AddrAimag = '9',1,0)) AS C9, SUM(IIF(AddrAimag = '10',1,0)) AS C10, SUM(IIF(AddrAimag = '11',1,0)) AS C11, SUM(IIF(AddrAimag = '12',1,0)) AS C12, SUM(IIF(AddrAimag = '13',1,0)) AS C13, SUM(IIF(AddrAimag = '14',1,0)) AS C14, SUM(IIF(AddrAimag = '15',1,0)) AS C15, SUM(IIF(AddrAimag = '16',1,0)) AS C16, SUM(IIF(AddrAimag = '17',1,0)) AS C17, SUM(IIF(AddrAimag = '18',1,0)) AS C18, SUM(IIF(AddrAimag = '19',1,0)) AS C19, SUM(IIF(AddrAimag = '21',1,0)) AS C21, SUM(IIF(AddrAimag = '22',1,0)) AS C22, SUM(IIF(AddrAimag+'.'+AddrSum = '20.1',1,0)) AS C23, SUM(IIF(AddrAimag+'.'+AddrSum = '20.2',1,0)) AS C24, SUM(IIF(AddrAimag+'.'+AddrSum = '20.3',1,0)) AS C25, SUM(IIF(AddrAimag+'.'+AddrSum = '20.4',1,0)) AS C26, SUM(IIF(AddrAimag+'.'+AddrSum = '20.5',1,0)) AS C27, SUM(IIF(AddrAimag+'.'+AddrSum = '20.6',1,0)) AS C28, SUM(IIF(AddrAimag+'.'+AddrSum = '20.7',1,0)) AS C29, SUM(IIF(AddrAimag+'.'+AddrSum = '20.8',1,0)) AS C30, SUM(IIF(AddrAimag+'.'+AddrSum = '20.9',1,0)) AS C31, '=SUM(C{0}:AF{0})' AS Tomyo " +
        " FROM (IcdGroup1 i LEFT JOIN Morphology m ON i.ID = m.GroupID) LEFT JOIN (SELECT * FROM (SELECT AM5.AddrAimag, AM5.AddrSum, AM5.ICDCode, IIF(AM7.ID IS NOT NULL, IIF(AM7.GerchilsenOgnoo IS NOT NULL, IIF(DATEVALUE(AM7.GerchilsenOgnoo) BETWEEN #{1}# AND #{2}# AND (InTime4 = 1 OR InTime4 IS NULL),1,IIF(YEAR(DATEVALUE(AM7.GerchilsenOgnoo)) = YEAR(#{1}#) OR (InTime4<>1 AND InTime4 IS NOT NULL),2,0) )), NULL) AS InTime, IIF(t.ToDate IS NOT NULL, IIF(DATEVALUE(t.ToDate) BETWEEN #{1}# AND #{2}#,1,0), NULL) AS InTime1, IIF(t1.ToDate IS NOT NULL, IIF(DATEVALUE(t1.ToDate) BETWEEN #{1}# AND #{2}#,1,0), NULL) AS InTime2, IIF(AM5.IsLost = TRUE, IIF(DATEVALUE(AM5.LostDate) BETWEEN #{1}# AND #{2}#,1,0), NULL) AS InTime3, IIF(AM5.isAM5 = TRUE,IIF(DATEVALUE(AM5.MedeelsenOgnoo) BETWEEN #{1}# AND #{2}#,1,0),NULL) AS InTime4, IIF(AM5.isAM5 = FALSE, IIF(DATEVALUE(AM5.MedeelsenOgnoo) BETWEEN #{1}# AND #{2}#,1,0), NULL) AS InTime5, t1.ToAimag, t1.ToSum FROM ((((AM5 LEFT JOIN AM7 ON AM5.RegisterID = AM7.RegisterID AND AM5.ICDCode = AM7.ICD) LEFT JOIN Morphology m ON AM5.ICDCode = m.Code) LEFT JOIN Morphology m1 ON AM7.ICD = m1.Code) LEFT JOIN (SELECT * FROM ToInfo WHERE ComingFlag = FALSE) t ON AM5.RegisterID = t.RegisterID AND AM5.AddrAimag = t.FromAimag) LEFT JOIN (SELECT * FROM ToInfo WHERE ComingFlag = TRUE) t1 ON AM5.RegisterID = t1.RegisterID AND AM5.AddrAimag = t1.ToAimag ) AM5 WHERE (InTime5 = 0) AND (InTime NOT IN (0) OR InTime IS NULL) AND (InTime4 IS NULL) AND (InTime3 = 1 OR InTime3 IS NULL) AND ((InTime1 = 1 OR InTime1 IS NULL) AND (((InTime1 = 1  AND InTime2 = 1) OR ((InTime1 = 0 OR InTime1 IS NULL) AND InTime2 = 0))OR InTime2 IS NULL))) a " +
        "ON a.ICDCode = m.Code " +
"GROUP BY i.ID, i.GroupName";

        /// <summary>
        /// These hold the Excel application, workbook and sheet from the latest GetSummaryReport
        /// call; each call replaces them with a new Excel instance.
        /// </summary>
        private Excel._Worksheet ws;
        private Excel._Workbook wkb;
        /// <summary>
        /// Set by the caller; only the two titles whose queries take dates read begin and end.
        /// </summary>
        private DateTime begin;
        private DateTime end;
        private Button button1;
        private Label label1;
        private System.ComponentModel.IContainer components = null;

        private Excel.Application xl;
        private string aimag = string.Empty;
        private string type = string.Empty;


        /// <summary>
        /// InitializeComponent runs first, so the title assigned here replaces the designer's
        /// default Text. The Load handler depends on this, because it picks the query by comparing
        /// Text with exact strings.
        /// </summary>
        public AimagNasology(DateTime begin, DateTime end, string title)
        {
            InitializeComponent();

            this.Text = title;
            this.begin = begin;
            this.end = end;

        }

        /// <summary>
        /// Runs when the form loads, before it is first shown. A title matching none of the four
        /// strings produces no report and no message, leaving only the dialog.
        /// </summary>
        private void AimagNasology_Load(object sender, EventArgs e)
        {
            if (this.Text == "Аймаг назалоги - Шинэ өвчлөл")
            {
                GetSummaryReport(this.Text, QueryAM5);
            }
            else if (this.Text == "Аймаг назалоги - Нас баралт")
            {
                string s;
                // A record must have no outgoing ToInfo match, must not be lost, and must have its
                // AM7 GerchilsenOgnoo inside the range. Dates are written as yyyy-MM-dd between
                // '#' marks, the Access date literal form.
                string q = "WHERE ToInfo.ID IS NULL AND AM5.IsLost = FALSE AND DATEVALUE(AM7.GerchilsenOgnoo) BETWEEN #{0}# AND #{1}#";
                q = string.Format(q,
                            begin.ToString("yyyy-MM-dd"),
                              end.ToString("yyyy-MM-dd"));

                // Passing "{0}" puts the placeholder back, so GetSummaryReport can still fill in
                // each row number.
                s = string.Format(QueryAM7, "{0}", q);
                GetSummaryReport(this.Text, s);
            }else if (this.Text == "Аймаг назалоги - Хяналт")
            {
                GetSummaryReport(this.Text, QueryHyanalt);
            }
            else if (this.Text == "Аймаг назалоги - Өмнөх оны үлдэгдэл")
            {
                // '{0}' is passed back as itself while '{1}' and '{2}' take the dates, so each
                // Tomyo formula still has its row placeholder.
                string s = string.Format(this.QueryUmnuhOn, "{0}",
                             begin.ToString("yyyy-MM-dd"),
                             end.ToString("yyyy-MM-dd"));
                GetSummaryReport(this.Text, s);
            }

        }

        /// <summary>
        /// Row 1 holds the title, rows 2 to 4 the header, row 5 stays empty, data runs from row 6,
        /// and one totals row follows. The array goes to Excel in a single Value2 assignment rather
        /// than cell by cell. Each Tomyo value must be a format string whose only placeholder is
        /// '{0}', because it is passed through string.Format.
        /// </summary>
        private void GetSummaryReport(string sumType, string query)
        {
            try
            {
                // A new hidden Excel instance starts for every report. It is made visible and
                // user-controlled before it is filled, so the user sees the sheet being built and
                // the instance is left to the user.
                xl = new Excel.Application();

                xl.Visible = false;
                wkb = xl.Workbooks.Add("WorkBook");
                ws = wkb.ActiveSheet;

                xl.Visible = true;
                xl.UserControl = true;

                ws.Range["A1"].Value = sumType;

                // The title spans A1:AG1, the same 33 columns the data uses: A for ID, B for group
                // name, and C to AG for the 30 counts and Tomyo.
                ws.Range["A1:AG1"].Merge();
                ws.Range["A1:AG1"].HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
                ws.Range["A1:AG1"].Font.Size = 11;

                ws.Cells[2, 1] = "М/Д";
                ws.Cells[2, 2] = "Назалоги";
                ws.Cells[2, 3] = "Аймаг";

                // Column C lines up with the query's C1, so these names must follow the SELECT
                // order. Column 33 (AG) receives Tomyo, each row's total.
                ws.Cells[3, 3] = "Архангай";
                ws.Cells[3, 4] = "Баян-Өлгий";
                ws.Cells[3, 5] = "Баянхонгор";
                ws.Cells[3, 6] = "Булган";
                ws.Cells[3, 7] = "Говь-Алтай";
                ws.Cells[3, 8] = "Дорноговь";
                ws.Cells[3, 9] = "Дорнод";
                ws.Cells[3, 10] = "Дундговь";
                ws.Cells[3, 11] = "Завхан";
                ws.Cells[3, 12] = "Өвөрхагай";
                ws.Cells[3, 13] = "Өмнөговь";
                ws.Cells[3, 14] = "Сүхбаатар";
                ws.Cells[3, 15] = "Сэлэнгэ";
                ws.Cells[3, 16] = "Төв";
                ws.Cells[3, 17] = "Увс";
                ws.Cells[3, 18] = "Ховд";
                ws.Cells[3, 19] = "Хөвсгөл";
                ws.Cells[3, 20] = "Хэнтий";
                ws.Cells[3, 21] = "Дархан-Уул";
                ws.Cells[3, 22] = "Орхон";

                ws.Cells[3, 23] = "Говь-Сүмбэр";
                ws.Cells[3, 24] = "Баянгол";
                ws.Cells[3, 25] = "Баянзүрх";
                ws.Cells[3, 26] = "Сонгинохайрхан";
                ws.Cells[3, 27] = "Сүхбаатар";
                ws.Cells[3, 28] = "Хан-Уул";
                ws.Cells[3, 29] = "Чингэлтэй";
                ws.Cells[3, 30] = "Налайх";
                ws.Cells[3, 31] = "Багануур";
                ws.Cells[3, 32] = "Багахангай";
                ws.Cells[3, 33] = "Бүгд";


                // Numbers 1 to 31 run under columns C to AG, one for each name in row 3.
                ws.Cells[4, 2] = "A";
                ws.Cells[4, 3] = "1";
                ws.Cells[4, 4] = "2";
                ws.Cells[4, 5] = "3";
                ws.Cells[4, 6] = "4";
                ws.Cells[4, 7] = "5";
                ws.Cells[4, 8] = "6";
                ws.Cells[4, 9] = "7";
                ws.Cells[4, 10] = "8";
                ws.Cells[4, 11] = "9";
                ws.Cells[4, 12] = "10";
                ws.Cells[4, 13] = "11";
                ws.Cells[4, 14] = "12";
                ws.Cells[4, 15] = "13";
                ws.Cells[4, 16] = "14";
                ws.Cells[4, 17] = "15";
                ws.Cells[4, 18] = "16";
                ws.Cells[4, 19] = "17";
                ws.Cells[4, 20] = "18";
                ws.Cells[4, 21] = "19";
                ws.Cells[4, 22] = "20";

                ws.Cells[4, 23] = "21";
                ws.Cells[4, 24] = "22";
                ws.Cells[4, 25] = "23";
                ws.Cells[4, 26] = "24";
                ws.Cells[4, 27] = "25";
                ws.Cells[4, 28] = "26";
                ws.Cells[4, 29] = "27";
                ws.Cells[4, 30] = "28";
                ws.Cells[4, 31] = "29";
                ws.Cells[4, 32] = "30";
                ws.Cells[4, 33] = "31";

                // Merges the two left label blocks, and C2:AG2 so the label in C2 spans every
                // count column.
                foreach (string s in "A2:A4, B2:B3, C2:AG2".Trim().Split(','))
                    ws.Range[s].Merge();

                // Rotates the ID label and the row-3 names by 90 degrees; the 68-point height set
                // next gives the rotated names room.
                foreach (string s in "A2:A4, C3:AG3".Trim().Split(','))
                    ws.Range[s].Orientation = 90;

                ws.Range["A3:AG3"].RowHeight = 68;
                // The sheet-wide size 9 is set before the title's 14. Swapping these lines would
                // shrink the title.
                ws.Cells.Font.Size = 9;
                ws.Range["A1:AG1"].Font.Size = 14;
                ws.Range["A1:AG1"].Font.Bold = true;
                // ColumnWidth on a range sets whole columns, so this narrows every column from C
                // to AG.
                ws.Range["C3:AG34"].ColumnWidth = 4.2;

                ws.Cells.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                ws.Range["B2:B4"].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

                ws.Range["A2:A5"].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

                ws.Range["A2:AG4"].Borders.Weight = Excel.XlBorderWeight.xlThin;

                // Each DataTable column maps by position to a sheet column. The values array has
                // one extra row for the totals line.
                DataTable table = Global.Connect.SelectTable(query);
                object[,] values = new object[table.Rows.Count + 1, table.Columns.Count];

                 int i = 0;
                for ( ; i < table.Rows.Count; i++)
                {
                    // The Tomyo text gets the sheet row this table row will occupy. Row 0 becomes
                    // '=SUM(C6:AF6)' because the block is written from A6.
                    table.Rows[i]["tomyo"] = string.Format(table.Rows[i]["tomyo"].ToString(), i + 6);
                    for (int j = 0; j < table.Columns.Count; j++)
                    {
                        values[i, j] = table.Rows[i][j];
                    }
                }

                // After the loop, i equals Rows.Count, so these lines fill the extra row. Column A
                // gets i + 1; with 20 groups it shows 21.
                values[i, 0] = i + 1;
                values[i, 1] = "Бүгд: ";

                for (int j = 2; j < table.Columns.Count; j++)
                {
                    // j + 1 turns the zero-based array index into the one-based column number
                    // passed to GetColumnName, matching how the last column is named below. With
                    // 20 groups, each formula covers rows 5 to 25: the empty row 5 plus data rows
                    // 6 to 25.
                    values[i, j] = "=SUM(" + Global.GetColumnName(j + 1) + "5:" + Global.GetColumnName(j + 1) + (table.Rows.Count + 5) + ")";

                }

                // This is the totals row. A6 through this row spans Rows+1 rows, which is exactly
                // the size of values; with 20 groups that is A6:AG26.
                int lastRow = table.Rows.Count + 6;
                // Naming the last column from the column count makes the target range exactly as
                // wide as values.
                string col = Global.GetColumnName(table.Columns.Count);

                string name = col + lastRow;
                ws.Range["A6:" + name].Value2 = values;

                ws.Range["A1"].ColumnWidth = 3;
                ws.Range["B1"].ColumnWidth = 30;
                // These lines come after the sheet-wide centring, so they win for the ID and
                // group-name columns.
                ws.Range["A5:B" + lastRow].HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                ws.Range["B1:B" + lastRow].WrapText = true;
                ws.Range[string.Format("B5:B{0}", lastRow)].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                ws.Range[string.Format("B5:B{0}", lastRow)].HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;

                // The totals row and column AG, which holds each row's Tomyo sum, are bold.
                ws.Range[string.Format("A{0}:AG{0}", lastRow)].Font.Bold = true;
                ws.Range["AG5:AG" + lastRow].Font.Bold = true;

                ws.Range["A5:AG" + lastRow].Borders.Weight =
                    Excel.XlBorderWeight.xlThin;
            }
            catch (Exception exp)
            {
                // Any failure, whether starting Excel, running the query or setting a range, stops
                // the report there and shows the exception message. A sheet already opened keeps
                // what was written so far.
                MessageBox.Show("Алдаа: " + exp.Message);
            }
        }

        /// <summary>
        /// Closes the dialog; the Excel instance opened during Load is left running with the
        /// report.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Disposes the designer container when disposing is true, then lets Form release its own
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a fixed-border dialog with a label and a close button. It also wires Load,
        /// which starts report generation when the form is first shown.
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
            this.button1.Location = new System.Drawing.Point(174, 19);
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
            this.label1.Location = new System.Drawing.Point(95, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(269, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "ТАЙЛАН МЭДЭЭГ АМЖИЛТТАЙ ГАРГАЛАА.";
            // 
            // AimagNasology
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(459, 79);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Name = "AimagNasology";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Аймаг назологийн тайлан";
            this.Load += new System.EventHandler(this.AimagNasology_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
