/*
 * Builds the ЭМТ-303.3 report as a live Excel worksheet. When the form loads, it picks one of four
 * Access SQL queries from isAM5 and type, fills in the period and an optional address filter, and
 * passes the query to GetSummaryReport. That method starts Excel, writes a fixed five-row header
 * and runs the query through Global.Connect.SelectTable. It then turns the result into a table in
 * which each parent group (disease group or zone) gets a bold subtotal row of SUM formulas over
 * its child rows. The table and a grand-total row go to the sheet from row 6 in one block, and the
 * grand-total cells are then rewritten to add only the subtotal rows.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using Excel = Microsoft.Office.Interop.Excel;
using System.Security.Principal;

namespace SmartCancerWindows.Forms.CrystalForms
{
    public partial class EMT3033 : Form
    {
        /// <summary>
        /// Excel instance for the report, created anew on each GetSummaryReport call.
        /// </summary>
        Excel.Application xl;

        /// <summary>
        /// True selects queryNasology or queryAimag and the first pair of title texts; false
        /// selects the queries ending in 1 and the alternate titles.
        /// </summary>
        private bool isAM5;
        /// <summary>
        /// Workbook and its active sheet, set and written only inside GetSummaryReport.
        /// </summary>
        private Excel._Worksheet ws;
        private Excel._Workbook wkb;

        /// <summary>
        /// Report period, formatted into every query as inclusive BETWEEN bounds.
        /// </summary>
        private DateTime begin;
        private DateTime end;

        /// <summary>
        /// Address filter used only by the disease-group queries: "0" means no filter, a value with
        /// a dot is compared with AddrAimag + '.' + AddrSum, and any other value with AddrAimag
        /// alone.
        /// </summary>
        private string aimag = "";
        /// <summary>
        /// Only the exact value "Аймгаар" selects the zone and aimag grouping; any other value
        /// selects the disease-group grouping.
        /// </summary>
        private string type = "";

        /// <summary>
        /// grp lists every IcdGroup1 row under its ParentGroup, with cntParent as that parent's
        /// number of child groups, so groups without cases still appear with null counts. tbl
        /// counts AM5 rows with isAM5 TRUE and MedeelsenOgnoo in the period, one column per
        /// treatment code. The codes are not in column order: C6 counts '7', C7 '6', C9 '11', C10
        /// '12', C11 '9', C12 '10', and C13 both '13' and '14'. Slot {0} is the row number for the
        /// tomyo formula, {1} an extra AND filter, and {2} and {3} the dates.
        /// </summary>
        private string queryNasology = @"SELECT grp.pID AS pID, grp.gID AS gID, grp.pGroup AS pGroup, grp.gGroup AS gGroup, C1, C2, C3, C4, C5, C6, C7, C8, C9, C10, C11, C12, C13, tomyo, cntParent FROM
                                                (SELECT p.ID AS pID, g.ID AS gID, cnt.cntParent, p.GroupName AS pGroup, g.GroupName AS gGroup FROM 
                                                (IcdGroup1 g INNER JOIN ParentGroup p ON p.ID = g.ParentID) 
                                                INNER JOIN (SELECT ParentID, COUNT(*) AS cntParent FROM IcdGroup1 GROUP BY ParentID) AS cnt ON cnt.ParentID = p.ID) grp
                                                LEFT JOIN ( SELECT pID, gID, SUM(IIF(hEmchID = '1',1,0)) AS C1, SUM(IIF(hEmchID = '2',1,0)) AS C2, SUM(IIF(hEmchID = '3',1,0)) AS C3, 
                                                SUM(IIF(hEmchID = '4',1,0)) AS C4, SUM(IIF(hEmchID = '5',1,0)) AS C5, SUM(IIF(hEmchID = '7',1,0)) AS C6, 
                                                SUM(IIF(hEmchID = '6',1,0)) AS C7,SUM(IIF(hEmchID = '8',1,0)) AS C8, SUM(IIF(hEmchID = '11',1,0)) AS C9, 
                                                SUM(IIF(hEmchID = '12',1,0)) AS C10, SUM(IIF(hEmchID = '9',1,0)) AS C11, SUM(IIF(hEmchID = '10',1,0)) AS C12, 
                                                SUM(IIF(hEmchID IN ('13','14'),1,0)) AS C13, 
                                                '=SUM(C{0}:O{0})' AS tomyo FROM 
                                                (SELECT 
                                                     p.ID AS pID, 
                                                     g.ID AS gID, 
                                                     a.RegisterID, 
                                                     a.HiigdsenEmchilgeeID AS hEmchID, 
                                                     a.AddrAimag 
                                                     FROM ((((ParentGroup p 
                                                     LEFT JOIN IcdGroup1 g ON p.ID = g.ParentID) 
                                                     LEFT JOIN Morphology m ON m.GroupID = g.ID) 
                                                     LEFT JOIN AM5 a ON a.ICDCode = m.Code) 
                                                     LEFT JOIN Aimag a1 ON a1.Code = a.AddrAimag) 
                                                     WHERE a.isAM5 = TRUE {1} AND DATEVALUE(a.MedeelsenOgnoo) BETWEEN #{2}# AND #{3}#
                                                     ORDER BY p.ID) 
                                                GROUP BY pID, gID) tbl ON tbl.gID = grp.gID ORDER BY pID, gID";
        /// <summary>
        /// Returns the same columns grouped by zone (pID) and aimag (gID). A case takes gID from
        /// its address, as AddrAimag + '.' + AddrSum when AddrAimag is '20', and is counted only
        /// where that key equals an Aimag.Code, because grp drives the join. Rows are ordered by
        /// zone, then by aimag name. There is no filter slot: {0} is the tomyo row and {1} and {2}
        /// are the dates.
        /// </summary>
        private string queryAimag = @"SELECT grp.pID AS pID, grp.gID AS gID, grp.pGroup AS pGroup, grp.gGroup AS gGroup, C1, C2, C3, C4, C5, C6, C7, C8, C9, C10, C11, C12, C13, tomyo, cntParent FROM 
                                        (SELECT z.ID AS pID, a.[Code] AS gID, cnt.[cntParent], z.[ZoneName] AS pGroup, a.AimagNer AS gGroup FROM 
                                        (Aimag a INNER JOIN [Zone] z ON z.ID = a.[ZoneID]) 
                                        INNER JOIN (SELECT [ZoneID], COUNT(*) AS cntParent FROM Aimag GROUP BY ZoneID) AS cnt ON cnt.[ZoneID] = z.ID) grp
                                        LEFT JOIN ( SELECT gID, SUM(IIF(hEmchID = '1',1,0)) AS C1, SUM(IIF(hEmchID = '2',1,0)) AS C2, SUM(IIF(hEmchID = '3',1,0)) AS C3, 
                                        SUM(IIF(hEmchID = '4',1,0)) AS C4, SUM(IIF(hEmchID = '5',1,0)) AS C5, SUM(IIF(hEmchID = '7',1,0)) AS C6, 
                                        SUM(IIF(hEmchID = '6',1,0)) AS C7,SUM(IIF(hEmchID = '8',1,0)) AS C8, SUM(IIF(hEmchID = '11',1,0)) AS C9, 
                                        SUM(IIF(hEmchID = '12',1,0)) AS C10, SUM(IIF(hEmchID = '9',1,0)) AS C11, SUM(IIF(hEmchID = '10',1,0)) AS C12, 
                                        SUM(IIF(hEmchID IN ('13','14'),1,0)) AS C13, 
                                        '=SUM(C{0}:O{0})' AS tomyo FROM 
                                        (SELECT 
                                             IIF(a.AddrAimag = '20', a.AddrAimag+'.'+a.AddrSum, a.AddrAimag) AS gID, 
                                             a.RegisterID, 
                                             a.HiigdsenEmchilgeeID AS hEmchID, 
                                            a.AddrAimag 
                                            FROM ((IcdGroup1 g 
                                            LEFT JOIN Morphology m ON m.GroupID = g.ID) 
                                            LEFT JOIN AM5 a ON a.ICDCode = m.Code) 
                                            WHERE a.isAM5 = TRUE AND DATEVALUE(a.MedeelsenOgnoo) BETWEEN #{1}# AND #{2}#  
                                            ) 
                                        GROUP BY gID) tbl ON tbl.gID = grp.gID ORDER BY pID, gGroup";

        /// <summary>
        /// Used when isAM5 is false. The inner SELECT joins each AM5 row to AM7, Morphology and the
        /// outgoing (t) and incoming (t1) ToInfo records. Its InTime flags are 1 when a date falls
        /// in the period, 0 when it does not, and null when the record or date is absent. The outer
        /// WHERE keeps rows not marked lost, with no outgoing transfer date, whose isAM5 report is
        /// absent or in the period, and whose InTime is 2 or null. Slots {1} and {2} are the dates,
        /// and {3} is an optional WHERE clause inside the derived table.
        /// </summary>
        private string queryNasology1 = @"SELECT grp.pID AS pID, grp.gID AS gID, grp.pGroup AS pGroup, grp.gGroup AS gGroup, C1, C2, C3, C4, C5, C6, C7, C8, C9, C10, C11, C12, C13, tomyo, cntParent FROM
                                                (SELECT p.ID AS pID, g.ID AS gID, cnt.cntParent, p.GroupName AS pGroup, g.GroupName AS gGroup FROM 
                                                (IcdGroup1 g INNER JOIN ParentGroup p ON p.ID = g.ParentID) 
                                                INNER JOIN (SELECT ParentID, COUNT(*) AS cntParent FROM IcdGroup1 GROUP BY ParentID) AS cnt ON cnt.ParentID = p.ID) grp  LEFT JOIN  
                                                (SELECT gID, SUM(IIF(hEmchID = '1',1,0)) AS C1, SUM(IIF(hEmchID = '2',1,0)) AS C2, SUM(IIF(hEmchID = '3',1,0)) AS C3, 
                                                SUM(IIF(hEmchID = '4',1,0)) AS C4, SUM(IIF(hEmchID = '5',1,0)) AS C5, SUM(IIF(hEmchID = '7',1,0)) AS C6, 
                                                SUM(IIF(hEmchID = '6',1,0)) AS C7,SUM(IIF(hEmchID = '8',1,0)) AS C8, SUM(IIF(hEmchID = '11',1,0)) AS C9, 
                                                SUM(IIF(hEmchID = '12',1,0)) AS C10, SUM(IIF(hEmchID = '9',1,0)) AS C11, SUM(IIF(hEmchID = '10',1,0)) AS C12, 
                                                SUM(IIF(hEmchID IN ('13','14'),1,0)) AS C13, 
                                                '=SUM(C{0}:O{0})' AS tomyo FROM 
                                                (SELECT IcdGroup1.ID AS gID, AM5.HiigdsenEmchilgeeID AS hEmchID,  
                                                IIF(AM5.AddrAimag = '20',AM5.AddrAimag+'.'+AM5.AddrSum, AM5.AddrAimag) AS GroupID, IIF(InTime NOT IN(0,1) OR InTime IS NULL, 
                                                DateDiff(""yyyy"", [OnoshDate], NOW())+ Int( Format(NOW(), ""mmdd"") < Format( [OnoshDate], ""mmdd"")), NULL) AS live, 
                                                m.ID, m1.ID, 
                                                IIF(AM7.ID IS NOT NULL, IIF(AM7.GerchilsenOgnoo IS NOT NULL, 
                                                IIF(DATEVALUE(AM7.GerchilsenOgnoo) BETWEEN #{1}# AND #{2}# AND (InTime4 = 1 OR InTime4 IS NULL),1,IIF(YEAR(DATEVALUE(AM7.GerchilsenOgnoo)) = YEAR(#{1}#) OR (InTime4<>1 AND InTime4 IS NOT NULL),2,0) )), NULL) AS InTime,                                
                                                IIF(t.ToDate IS NOT NULL, IIF(DATEVALUE(t.ToDate) BETWEEN #{1}# AND #{2}#,1,0), NULL) AS InTime1, IIF(t1.ToDate IS NOT NULL,
                                                IIF(DATEVALUE(t1.ToDate) BETWEEN #{1}# AND #{2}#,1,0), NULL) AS InTime2, IIF(AM5.IsLost = TRUE, 
                                                IIF(DATEVALUE(AM5.LostDate) BETWEEN #{1}# AND #{2}#,1,0), NULL) AS InTime3, IIF(AM5.isAM5 = TRUE, 
                                                IIF(DATEVALUE(AM5.MedeelsenOgnoo) BETWEEN #{1}# AND #{2}#,1,0),NULL) AS InTime4, IIF(AM5.isAM5 = FALSE, 
                                                IIF(DATEVALUE(AM5.MedeelsenOgnoo) BETWEEN #{1}# AND #{2}#,1,0), NULL) AS InTime5 FROM 
                                                (((((( AM5 LEFT JOIN AM7 ON AM5.RegisterID = AM7.RegisterID AND AM5.ICDCode = AM7.ICD) 
                                                LEFT JOIN Morphology m  ON AM5.ICDCode = m.Code) LEFT JOIN Morphology m1 ON AM7.ICD = m1.Code) 
                                                LEFT JOIN (SELECT * FROM ToInfo WHERE ComingFlag = FALSE) t ON AM5.RegisterID = t.RegisterID AND AM5.AddrAimag = t.FromAimag AND AM5.AddrSum = t.FromSum) 
                                                LEFT JOIN (SELECT * FROM ToInfo WHERE ComingFlag = TRUE) t1 ON AM5.RegisterID = t1.RegisterID AND AM5.AddrAimag = t1.ToAimag AND AM5.AddrSum = t1.ToSum)
                                                LEFT JOIN IcdGroup1 ON IcdGroup1.ID = m.GroupID) 
                                                LEFT JOIN ParentGroup ON IcdGroup1.ParentID = ParentGroup.ID {3} 
                                                ) WHERE (InTime4 IS NULL OR InTime4=1) AND (InTime=2 OR InTime IS NULL) 
                                                AND (InTime3 IS NULL) AND (InTime1 IS NULL) GROUP BY gID) 
                                                tbl ON tbl.gID = grp.gID ORDER BY pID, gID";
        /// <summary>
        /// Uses the same flag logic as queryNasology1, but keys cases by address as queryAimag does
        /// and groups them by zone and aimag. It has no filter slot, only {0} for the tomyo row and
        /// {1} and {2} for the dates.
        /// </summary>
        private string queryAimag1 = @"SELECT grp.pID AS pID, grp.gID AS gID, grp.pGroup AS pGroup, grp.gGroup AS gGroup, C1, C2, C3, C4, C5, C6, C7, C8, C9, C10, C11, C12, C13, tomyo, cntParent FROM 
                                        (SELECT z.ID AS pID, a.Code AS gID, cnt.cntParent, z.[ZoneName] AS pGroup, a.AimagNer AS gGroup 
                                        FROM (Aimag a INNER JOIN [Zone] z ON z.ID = a.[ZoneID]) 
                                        INNER JOIN (SELECT [ZoneID], COUNT(*) AS cntParent FROM Aimag GROUP BY [ZoneID]) AS cnt ON cnt.[ZoneID] = z.ID) grp 
                                        LEFT JOIN 
                                        (SELECT gID, 
                                        SUM(IIF(hEmchID = '1',1,0)) AS C1, SUM(IIF(hEmchID = '2',1,0)) AS C2, SUM(IIF(hEmchID = '3',1,0)) AS C3, 
                                        SUM(IIF(hEmchID = '4',1,0)) AS C4, SUM(IIF(hEmchID = '5',1,0)) AS C5, SUM(IIF(hEmchID = '7',1,0)) AS C6, 
                                        SUM(IIF(hEmchID = '6',1,0)) AS C7,SUM(IIF(hEmchID = '8',1,0)) AS C8, SUM(IIF(hEmchID = '11',1,0)) AS C9, 
                                        SUM(IIF(hEmchID = '12',1,0)) AS C10, SUM(IIF(hEmchID = '9',1,0)) AS C11, SUM(IIF(hEmchID = '10',1,0)) AS C12, 
                                        SUM(IIF(hEmchID IN ('13','14'),1,0)) AS C13, 
                                        '=SUM(C{0}:O{0})' AS tomyo FROM 
                                        (SELECT IIF(AM5.AddrAimag = '20', AM5.AddrAimag+'.'+AM5.AddrSum, AM5.AddrAimag) AS gID,                                         
                                        AM5.HiigdsenEmchilgeeID AS hEmchID,  IIF(AM5.AddrAimag = '20',AM5.AddrAimag+'.'+AM5.AddrSum, AM5.AddrAimag) AS GroupID, 
                                        IIF(InTime NOT IN(0,1) OR InTime IS NULL, DateDiff(""yyyy"", [OnoshDate], NOW())+ 
                                        Int( Format(NOW(), ""mmdd"") < Format( [OnoshDate], ""mmdd"")), NULL) AS live, m.ID, m1.ID, IIF(AM7.ID IS NOT NULL, 
                                        IIF(AM7.GerchilsenOgnoo IS NOT NULL, IIF(DATEVALUE(AM7.GerchilsenOgnoo) BETWEEN #{1}# AND #{2}# AND (InTime4 = 1 OR InTime4 IS NULL),1,IIF(YEAR(DATEVALUE(AM7.GerchilsenOgnoo)) = YEAR(#{1}#) OR (InTime4<>1 AND InTime4 IS NOT NULL),2,0) )), NULL) AS InTime, 
                                        IIF(t.ToDate IS NOT NULL, IIF(DATEVALUE(t.ToDate) BETWEEN #{1}# AND #{2}#,1,0), NULL) AS InTime1, 
                                        IIF(t1.ToDate IS NOT NULL, IIF(DATEVALUE(t1.ToDate) BETWEEN #{1}# AND #{2}#,1,0), NULL) AS InTime2, 
                                        IIF(AM5.IsLost = TRUE, IIF(DATEVALUE(AM5.LostDate) BETWEEN #{1}# AND #{2}#,1,0), NULL) AS InTime3, 
                                        IIF(AM5.isAM5 = TRUE, IIF(DATEVALUE(AM5.MedeelsenOgnoo) BETWEEN #{1}# AND #{2}#,1,0),NULL) AS InTime4, 
                                        IIF(AM5.isAM5 = FALSE, IIF(DATEVALUE(AM5.MedeelsenOgnoo) BETWEEN #{1}# AND #{2}#,1,0), NULL) AS InTime5 
                                        FROM (((((( AM5 LEFT JOIN AM7 ON AM5.RegisterID = AM7.RegisterID AND AM5.ICDCode = AM7.ICD) 
                                        LEFT JOIN Morphology m ON AM5.ICDCode = m.Code) LEFT JOIN Morphology m1 ON AM7.ICD = m1.Code) 
                                        LEFT JOIN (SELECT * FROM ToInfo WHERE ComingFlag = FALSE) t ON AM5.RegisterID = t.RegisterID AND 
                                        AM5.AddrAimag = t.FromAimag AND AM5.AddrSum = t.FromSum) LEFT JOIN (SELECT * FROM ToInfo WHERE ComingFlag = TRUE) t1 
                                        ON AM5.RegisterID = t1.RegisterID AND AM5.AddrAimag = t1.ToAimag AND AM5.AddrSum = t1.ToSum) 
                                        LEFT JOIN IcdGroup1 ON IcdGroup1.ID = m.GroupID) 
                                        LEFT JOIN ParentGroup ON IcdGroup1.ParentID = ParentGroup.ID) 
                                        WHERE (InTime4 IS NULL OR InTime4=1) AND (InTime=2 OR InTime IS NULL) 
                                        AND (InTime3 IS NULL) AND (InTime1 IS NULL) GROUP BY gID) 
                                        tbl ON tbl.gID = grp.gID ORDER BY pID, gGroup";
        

        /// <summary>
        /// Only stores the parameters. The query runs and Excel opens in the Load handler, so
        /// creating the form does no work yet.
        /// </summary>
        public EMT3033(DateTime begin, DateTime end, bool isAM5, string aimag, string type)
        {
            InitializeComponent();            
            this.begin = begin;
            this.end = end;
            this.isAM5 = isAM5;
            this.aimag = aimag;
            this.type = type;
        }

        /// <summary>
        /// Chooses the query from isAM5 and type, fills in the dates and filter, and passes it with
        /// the text for the column-B header to GetSummaryReport.
        /// </summary>
        private void EMT3033_Load(object sender, EventArgs e)
        {
            string query;
            // Doubling single quotes keeps the value one SQL string literal when it is spliced
            // into the filter clause.
            var safeAimag = aimag == null ? null : aimag.Replace("'", "''");
            if (isAM5) // AM V -аас
            {

                // The aimag grouping does not use the aimag argument; every aimag is listed under
                // its zone.
                if (type == "Аймгаар")
                {
                    // Passing "{0}" as the first argument keeps the tomyo placeholder through this
                    // Format so it can be filled per row later. The dates go into Access #...#
                    // delimiters in yyyy-MM-dd form.
                    query = string.Format(queryAimag, "{0}", begin.ToString("yyyy-MM-dd"), end.ToString("yyyy-MM-dd"));
                    GetSummaryReport("Аймгийн нэр", query);
                }
                else
                {
                    var s = string.Empty;

                    // With "0", s stays empty and the {1} slot adds nothing to the WHERE clause.
                    if (aimag != "0")
                    {
                        // The clause is appended after "a.isAM5 = TRUE", which is why it starts
                        // with AND and uses the alias a.
                        if (aimag.Contains("."))
                            s = string.Format("AND a.AddrAimag+'.'+a.AddrSum = '{0}'", safeAimag);
                        else
                            s = string.Format("AND a.AddrAimag = '{0}'", safeAimag);
                    }
                    // Argument order follows queryNasology's slots: {0} kept, {1} the filter, {2}
                    // and {3} the dates.
                    query = string.Format(queryNasology, "{0}", s, begin.ToString("yyyy-MM-dd"), end.ToString("yyyy-MM-dd"));
                    GetSummaryReport("Өвчний нэршил /ӨОУА-10/", query);
                }
            }
            else // AМ VI -аас
            {
                if (type == "Аймгаар")
                {
                    // Same as the isAM5 branch but with the flag-based aimag query; aimag is again
                    // not applied.
                    query = string.Format(queryAimag1, "{0}", begin.ToString("yyyy-MM-dd"), end.ToString("yyyy-MM-dd"));
                    GetSummaryReport("Аймгийн нэр", query);
                }
                else
                {
                    var s = string.Empty;
                    if (aimag != "0")
                    {
                        // In queryNasology1 the slot sits after the last join inside the derived
                        // table, where no WHERE exists yet. That is why this clause starts with
                        // WHERE and names AM5 directly.
                        if (aimag.Contains("."))
                            s = string.Format(" WHERE AM5.AddrAimag+'.'+AM5.AddrSum = '{0}'", safeAimag);
                        else
                            s = string.Format(" WHERE AM5.AddrAimag = '{0}'", safeAimag);
                    }
                    // The filter is the fourth argument here because queryNasology1 places it at
                    // {3}, after the two dates.
                    query = string.Format(queryNasology1, "{0}", begin.ToString("yyyy-MM-dd"), end.ToString("yyyy-MM-dd"), s);
                    GetSummaryReport("Өвчний нэршил /ӨОУА-10/", query);
                }
            }    
        }

        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            
        }

        /// <summary>
        /// The query must return pID, gID, pGroup, gGroup, C1–C13, tomyo and cntParent, ordered so
        /// that each pID's rows are consecutive and number exactly cntParent. Rows 1–5 of the sheet
        /// are the header, rows from 6 hold the table, and one grand-total row follows.
        /// </summary>
        private void GetSummaryReport(string sumType, string query)
        {
            try
            {
                // A new Excel instance starts on each call and stays hidden while the workbook is
                // added, then is shown.
                xl = new Excel.Application();
                xl.Visible = false;
                wkb = xl.Workbooks.Add("WorkBook");
                ws = wkb.ActiveSheet;
                xl.Visible = true;
                // Handing control to the user leaves Excel running after this method and the form
                // have finished.
                xl.UserControl = true;
                ws.get_Range("A1", Type.Missing).set_Value(Type.Missing, isAM5 ? "ЭМТ-303.3 Хорт хавдрын эмчилгээний тайлан" : "ЭМТ-303.3 Хорт хавдрын хяналтад буй хүмүүсийн эмчилгээний тайлан");
                ws.get_Range("A1:P1", Type.Missing).Merge(Type.Missing);
                ws.get_Range("A1:P1", Type.Missing).HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
                ws.get_Range("A1:P1", Type.Missing).Font.Size = 11;

                // Column A receives gID (the parent name on subtotal rows), B the group name, C to
                // O the thirteen counts C1..C13 in order, and P the row total.
                ws.Cells[2, 1] = "М/Д";
                ws.Cells[2, 2] = sumType;
                ws.Cells[2, 3] = isAM5 ? "Шинээр бүртгэгдсэн хорт хавдар эмчилгээний төрлөөр" : "Хяналтад буй хүмүүс хорт хавдрын эмчилгээний төрлөөр";
                ws.Cells[3, 3] = "Хавдрын хорт хавдрын өвөрмөц эмчилгээний төрлөөр";
                ws.Cells[3, 11] = "Хөнгөвчлөх";
                ws.Cells[3, 13] = "Дархлаа дэмжих эмчилгээ";
                ws.Cells[3, 14] = "Даавар эмчилгээ";
                ws.Cells[3, 15] = "Эмчилгээнээс татгалзсан";
                ws.Cells[3, 16] = "Бүгд";
                ws.Cells[4, 3] = "Мэс засал";
                ws.Cells[4, 4] = "Туяа";
                ws.Cells[4, 5] = "Хими";
                ws.Cells[4, 6] = "Мэс засал + Туяа";
                ws.Cells[4, 7] = "Мэс засал + Хими";
                ws.Cells[4, 8] = "Хими + Туяа";
                ws.Cells[4, 9] = "Туяа + Хими + Мэс засал";
                ws.Cells[4, 10] = "Хими + Даавар эмчилгээ";
                ws.Cells[4, 11] = "Хөнгөвчлөх мэс засал";
                ws.Cells[4, 12] = "Бусад хөнгөвчлөх эмчилгээ, тусламж";
                // Row 5 numbers the columns: B gets "A", and C through P get 1 to 14.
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
                // Each comma-separated address is merged separately. The captions written above
                // sit in the top-left cell of each merge, so their text is kept.
                var cl = "A2:A5, B2:B4, C2:P2, C3:J3, K3:L3, M3:M4, N3:N4, O3:O4, P3:P4".Trim();
                var field = cl.Split(',');
                foreach (var f in field)
                {
                    ws.Range[f].Merge();
                }
                // These header cells get vertical text, which is why row 4 is made 95 points tall
                // next.
                var clmn = "A2:A5, C4:L4, M3:P4".Trim();
                field = clmn.Split(',');
                foreach (var f in field)
                {
                    ws.Range[f].Orientation = 90;
                }
                ws.Range["A4:P4"].RowHeight = 95;
                ws.Cells.Font.Size = 9;
                ws.Range["A1:P1"].Font.Size = 14;
                ws.Range["A1:P1"].Font.Bold = true;
                // ColumnWidth on a range applies to every column it spans, so C through P all
                // become narrow.
                ws.Range["C4:P4"].ColumnWidth = 5.43;
                ws.Cells.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                ws.Range["B2:B4"].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                ws.Range["A2:A5"].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                // This last size assignment wins, so the title ends at size 11, bold from the line
                // above.
                ws.Range["A1:P1"].Font.Size = 11;
                ws.Range["A2:P5"].Borders.Weight = Excel.XlBorderWeight.xlThin;
                               
                // The query runs only after the header is on screen. If it fails, the catch below
                // reports it and Excel stays open showing just the header.
                var data = Global.Connect.SelectTable(query);

                // Clone copies the schema without rows. A column's DataType can only change while
                // it holds no data, and the columns are retyped to object so they can take formula
                // strings.
                var table = data.Clone();
                // After these removals the table has 16 columns: gID, gGroup, C1..C13 and tomyo.
                // They map one to one onto sheet columns A to P.
                table.Columns.Remove("pID");
                table.Columns.Remove("pGroup");
                table.Columns.Remove("cntParent");
                // gID is retyped as well because subtotal rows put the parent group's name in it.
                table.Columns["gID"].DataType = typeof (object);                
                table.Columns["C1"].DataType = typeof (object);
                table.Columns["C2"].DataType = typeof (object);
                table.Columns["C3"].DataType = typeof (object);
                table.Columns["C4"].DataType = typeof (object);
                table.Columns["C5"].DataType = typeof (object);
                table.Columns["C6"].DataType = typeof (object);
                table.Columns["C7"].DataType = typeof (object);
                table.Columns["C8"].DataType = typeof (object);
                table.Columns["C9"].DataType = typeof (object);
                table.Columns["C10"].DataType = typeof (object);
                table.Columns["C11"].DataType = typeof (object);
                table.Columns["C12"].DataType = typeof (object);
                table.Columns["C13"].DataType = typeof (object);
                
                // The first parent's subtotal is built before the loop, so the change test does
                // not fire on row 0. An empty result throws here and ends in the catch.
                var pID = Convert.ToInt16(data.Rows[0]["pID"]);
                var dataRow = data.Rows[0];
                var row = table.NewRow();                

                row["gID"] = dataRow["pGroup"];
                // This subtotal lands on sheet row 6 and its children on rows from 7, so it sums
                // rows 7 to 7 + cntParent - 1. With cntParent 4 the formula is =SUM(C7:C10).
                row["C1"] = string.Format("=SUM(C7:C{0})", Convert.ToInt16(data.Rows[0]["cntParent"]) - 1 + 7);
                row["C2"] = string.Format("=SUM(D7:D{0})", Convert.ToInt16(data.Rows[0]["cntParent"]) - 1 + 7);
                row["C3"] = string.Format("=SUM(E7:E{0})", Convert.ToInt16(data.Rows[0]["cntParent"]) - 1 + 7);
                row["C4"] = string.Format("=SUM(F7:F{0})", Convert.ToInt16(data.Rows[0]["cntParent"]) - 1 + 7);
                row["C5"] = string.Format("=SUM(G7:G{0})", Convert.ToInt16(data.Rows[0]["cntParent"]) - 1 + 7);
                row["C6"] = string.Format("=SUM(H7:H{0})", Convert.ToInt16(data.Rows[0]["cntParent"]) - 1 + 7);
                row["C7"] = string.Format("=SUM(I7:I{0})", Convert.ToInt16(data.Rows[0]["cntParent"]) - 1 + 7);
                row["C8"] = string.Format("=SUM(J7:J{0})", Convert.ToInt16(data.Rows[0]["cntParent"]) - 1 + 7);
                row["C9"] = string.Format("=SUM(K7:K{0})", Convert.ToInt16(data.Rows[0]["cntParent"]) - 1 + 7);
                row["C10"] = string.Format("=SUM(L7:L{0})", Convert.ToInt16(data.Rows[0]["cntParent"]) - 1 + 7);
                row["C11"] = string.Format("=SUM(M7:M{0})", Convert.ToInt16(data.Rows[0]["cntParent"]) - 1 + 7);
                row["C12"] = string.Format("=SUM(N7:N{0})", Convert.ToInt16(data.Rows[0]["cntParent"]) - 1 + 7);
                row["C13"] = string.Format("=SUM(O7:O{0})", Convert.ToInt16(data.Rows[0]["cntParent"]) - 1 + 7);
                row["tomyo"] = string.Format("=SUM(P7:P{0})", Convert.ToInt16(data.Rows[0]["cntParent"]) - 1 + 7);
                table.Rows.Add(row);
                
                // Each data row becomes one detail row. A subtotal row is inserted first whenever
                // pID changes.
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    dataRow = data.Rows[i];
                    if (Convert.ToInt16(data.Rows[i]["pID"]) != pID)
                    {
                        row = table.NewRow();

                        row["gID"] = dataRow["pGroup"];
                        // table.Rows.Count is the new row's index, so it lands on sheet row Count
                        // + 6 and its children start at Count + 7. For example, after a first
                        // parent with 4 children the table holds 5 rows, so the next subtotal is
                        // row 11 and, with cntParent 3, gives =SUM(C12:C14).
                        row["C1"] = string.Format("=SUM(C{1}:C{0})", table.Rows.Count + 7 + Convert.ToInt16(data.Rows[i]["cntParent"]) - 1, table.Rows.Count + 7);
                        row["C2"] = string.Format("=SUM(D{1}:D{0})", table.Rows.Count + 7 + Convert.ToInt16(data.Rows[i]["cntParent"]) - 1, table.Rows.Count + 7);
                        row["C3"] = string.Format("=SUM(E{1}:E{0})", table.Rows.Count + 7 + Convert.ToInt16(data.Rows[i]["cntParent"]) - 1, table.Rows.Count + 7);
                        row["C4"] = string.Format("=SUM(F{1}:F{0})", table.Rows.Count + 7 + Convert.ToInt16(data.Rows[i]["cntParent"]) - 1, table.Rows.Count + 7);
                        row["C5"] = string.Format("=SUM(G{1}:G{0})", table.Rows.Count + 7 + Convert.ToInt16(data.Rows[i]["cntParent"]) - 1, table.Rows.Count + 7);
                        row["C6"] = string.Format("=SUM(H{1}:H{0})", table.Rows.Count + 7 + Convert.ToInt16(data.Rows[i]["cntParent"]) - 1, table.Rows.Count + 7);
                        row["C7"] = string.Format("=SUM(I{1}:I{0})", table.Rows.Count + 7 + Convert.ToInt16(data.Rows[i]["cntParent"]) - 1, table.Rows.Count + 7);
                        row["C8"] = string.Format("=SUM(J{1}:J{0})", table.Rows.Count + 7 + Convert.ToInt16(data.Rows[i]["cntParent"]) - 1, table.Rows.Count + 7);
                        row["C9"] = string.Format("=SUM(K{1}:K{0})", table.Rows.Count + 7 + Convert.ToInt16(data.Rows[i]["cntParent"]) - 1, table.Rows.Count + 7);
                        row["C10"] = string.Format("=SUM(L{1}:L{0})", table.Rows.Count + 7 + Convert.ToInt16(data.Rows[i]["cntParent"]) - 1, table.Rows.Count + 7);
                        row["C11"] = string.Format("=SUM(M{1}:M{0})", table.Rows.Count + 7 + Convert.ToInt16(data.Rows[i]["cntParent"]) - 1, table.Rows.Count + 7);
                        row["C12"] = string.Format("=SUM(N{1}:N{0})", table.Rows.Count + 7 + Convert.ToInt16(data.Rows[i]["cntParent"]) - 1, table.Rows.Count + 7);
                        row["C13"] = string.Format("=SUM(O{1}:O{0})", table.Rows.Count + 7 + Convert.ToInt16(data.Rows[i]["cntParent"]) - 1, table.Rows.Count + 7);
                        row["tomyo"] = string.Format("=SUM(P{1}:P{0})", table.Rows.Count + 7 + Convert.ToInt16(data.Rows[i]["cntParent"]) - 1, table.Rows.Count + 7);
                        // Recording the new pID makes the following rows of this parent add no
                        // further subtotal.
                        pID = Convert.ToInt16(data.Rows[i]["pID"]);

                        table.Rows.Add(row);                        
                    }

                    // gGroup is what later tells detail rows apart from subtotal rows.
                    row = table.NewRow();
                    row["gID"] = dataRow["gID"];
                    row["gGroup"] = dataRow["gGroup"];
                    // Counts are copied as returned. A group with no matching cases gets DBNull
                    // from the LEFT JOIN and shows as an empty cell.
                    row["C1"] = dataRow["C1"];
                    row["C2"] = dataRow["C2"];
                    row["C3"] = dataRow["C3"];
                    row["C4"] = dataRow["C4"];
                    row["C5"] = dataRow["C5"];
                    row["C6"] = dataRow["C6"];
                    row["C7"] = dataRow["C7"];
                    row["C8"] = dataRow["C8"];
                    row["C9"] = dataRow["C9"];
                    row["C10"] = dataRow["C10"];
                    row["C11"] = dataRow["C11"];
                    row["C12"] = dataRow["C12"];
                    row["C13"] = dataRow["C13"];
                    row["tomyo"] = dataRow["tomyo"];
                    table.Rows.Add(row);
                }
                // The extra last row of the array holds the grand total.
                object[,] values = new object[table.Rows.Count + 1, table.Columns.Count];

                for (int i = 0; i < table.Rows.Count; i++)
                {
                    // Table row i goes to sheet row i + 6, so for i = 2 a detail template becomes
                    // =SUM(C8:O8). Subtotal formulas contain no placeholder and pass through
                    // unchanged, and a null tomyo formats to an empty string.
                    table.Rows[i]["tomyo"] = string.Format(table.Rows[i]["tomyo"].ToString(), i + 6);
                    for (int j = 0; j < table.Columns.Count; j++)
                    {                        
                        values[i, j] = table.Rows[i][j];                        
                    }
                }

                // The total row is sheet row Count + 6. Column A gets Count + 1 and column B the
                // label.
                values[table.Rows.Count, 0] = table.Rows.Count + 1;
                values[table.Rows.Count, 1] = "Бүгд: ";
                for (int j = 2; j < table.Columns.Count; j++)
                {
                    // These sums cover all of rows 6 to Count + 5, subtotals included. The loop
                    // further down overwrites them for columns C to P with a formula that adds
                    // only the subtotal rows.
                    values[table.Rows.Count, j] = "=SUM(" + Global.GetColumnName(j + 1) + "6:" + Global.GetColumnName(j + 1) + (table.Rows.Count + 5) + ")";
                }
                // This int shadows the DateTime field end for the rest of the method and is the
                // grand-total row.
                var end = table.Rows.Count + 6;
                var columnName = Global.GetColumnName(table.Columns.Count);
                var columnRange = columnName + end;
                // The whole block is written in one call. Strings that begin with = become
                // formulas in Excel.
                ws.get_Range("A6:" + columnRange, Type.Missing).Value2 = values;
                
                // Starts the grand-total formula from subtotal rows only. Row 6 always holds the
                // first subtotal, so it opens the list and i = 0 is skipped below.
                var tomy = "=SUM(P6";
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    // Subtotal rows have no gGroup, and DBNull.ToString() returns an empty string.
                    if (table.Rows[i]["gGroup"].ToString() == string.Empty)
                    {
                        // Merging A and B lets the parent name held in gID span both columns.
                        string t = string.Format("A{0}:B{0}", i + 6);
                        ws.get_Range(t, Type.Missing).Merge();
                        
                        t = string.Format("A{0}:P{0}", i + 6);
                        ws.get_Range(t, Type.Missing).Font.Bold = true;
                        
                        if (i > 0)
                        {
                            tomy = tomy + string.Format(", P{0}", i + 6);
                        }
                    }
                }
                tomy = tomy + ")";
                // Replacing every P with {0} makes a per-column template. With subtotals on rows
                // 6, 11 and 15, =SUM(P6, P11, P15) becomes =SUM({0}6, {0}11, {0}15) and then
                // =SUM(C6, C11, C15) for column C. SUM contains no P, so only cell references
                // change.
                tomy = tomy.Replace("P", "{0}");

                // Columns 3 to table.Columns.Count (C to P) of the total row get the subtotal-only
                // sum, so no case is counted twice.
                for (int i = 3; i <= table.Columns.Count; i++)
                {
                    ws.get_Range(Global.GetColumnName(i) + end, Type.Missing).set_Value(Type.Missing, string.Format(tomy, Global.GetColumnName(i)));
                }

                // Widths and alignment are set after the data so the ranges can use end, the final
                // row.
                ws.get_Range("A1", Type.Missing).ColumnWidth = 3;
                ws.get_Range("B1", Type.Missing).ColumnWidth = 30;
                ws.get_Range("A6:B" + end, Type.Missing ).HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                ws.get_Range("B1:B" + end, Type.Missing).WrapText = true;
                ws.get_Range(string.Format("B6:B{0}", end), Type.Missing).VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                ws.get_Range(string.Format("B6:B{0}", end), Type.Missing).HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                ws.get_Range(string.Format("A{0}:P{0}", end), Type.Missing).Font.Bold = true;
                ws.get_Range("P6:P" + end, Type.Missing).Font.Bold = true;

                // Thin borders cover the data and total rows; the header rows got theirs earlier.
                ws.get_Range("A6:P" + end, Type.Missing).Borders.Weight = Excel.XlBorderWeight.xlThin;
            }
            catch (Exception exc)
            {
                // Any failure, an empty query result included, ends here. Excel is not closed, so
                // a partly built sheet stays open.
                MessageBox.Show("Алдаа: " + exc.Message);
            }
        }
        /// <summary>
        /// Closes only the form; the Excel window remains under the user's control.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
