/*
 * Builds a cancer-diagnosis summary report in a new Excel workbook when the form loads. The
 * constructor stores the date range, the isAM5 flag, the aimag filter and the report type. The
 * Load handler picks one of two query templates, fills in the filter and dates, and passes the SQL
 * and a row-heading label to GetSummaryReport. That method writes a fixed six-row header and runs
 * the query through Global.Connect.SelectTable. It reshapes the result into a subtotal row per
 * parent group followed by that group's child rows, writes it all from row 7 in one block, and
 * ends with a totals row that sums only the subtotal rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace SmartCancerWindows.Forms.CrystalForms
{
    public partial class EMT3035 : Form
    {
        /// <summary>
        /// Excel objects created in GetSummaryReport; Excel is left visible and under user control,
        /// so the workbook stays open for the user after the method returns.
        /// </summary>
        private Excel.Application xl;
        private Excel._Worksheet ws;
        private Excel._Workbook wkb;
        /// <summary>
        /// aimag is either "0" for no location filter or a code, optionally in the "code.sum" form;
        /// type selects the grouping used in EMT3035_Load.
        /// </summary>
        private string aimag = string.Empty, type = string.Empty;
        private DateTime begin, end;
        private bool isAM5;

        /// <summary>
        /// Placeholders: {0} stays literal in the first Format call so that tomyo can later become
        /// a per-row formula, {1} takes an optional extra WHERE fragment, {2} and {3} take
        /// yyyy-MM-dd dates inside # literals. Each C1..C11 counts the records whose
        /// ShinjilgeeBaUndeslel equals one code, and these land in sheet columns C..M. cntParent is
        /// the number of IcdGroup1 rows under the same parent, which GetSummaryReport uses to size
        /// subtotal ranges.
        /// </summary>
        private string queryNasology = "SELECT grp.pID AS pID, grp.gID AS gID, grp.pGroup AS pGroup, grp.gGroup AS gGroup, C1, C2, C3, C4, C5, C6, C7, C8, C9, C10, C11, tomyo, cntParent FROM (SELECT p.ID AS pID, g.ID AS gID, cnt.cntParent, p.GroupName AS pGroup, g.GroupName AS gGroup FROM (IcdGroup1 g INNER JOIN ParentGroup p ON p.ID = g.ParentID) INNER JOIN (SELECT ParentID, COUNT(*) AS cntParent FROM IcdGroup1 GROUP BY ParentID) AS cnt ON cnt.ParentID = p.ID) grp LEFT JOIN ( SELECT pID, gID, SUM(IIF(hEmchID = '1',1,0)) AS C1, SUM(IIF(hEmchID = '2',1,0)) AS C2, SUM(IIF(hEmchID = '3.1',1,0)) AS C3, SUM(IIF(hEmchID = '3.2',1,0)) AS C4, SUM(IIF(hEmchID = '3.3',1,0)) AS C5, SUM(IIF(hEmchID = '3.4',1,0)) AS C6,  SUM(IIF(hEmchID = '4',1,0)) AS C7,SUM(IIF(hEmchID = '5',1,0)) AS C8, SUM(IIF(hEmchID = '6',1,0)) AS C9, SUM(IIF(hEmchID = '7',1,0)) AS C10, SUM(IIF(hEmchID = '8',1,0)) AS C11, '=SUM(C{0}:M{0})' AS tomyo FROM (SELECT p.ID AS pID, g.ID AS gID, a.RegisterID, a.ShinjilgeeBaUndeslel AS hEmchID, a.AddrAimag FROM ((((ParentGroup p LEFT JOIN IcdGroup1 g ON p.ID = g.ParentID) LEFT JOIN Morphology m ON m.GroupID = g.ID) LEFT JOIN AM5 a ON a.ICDCode = m.Code) LEFT JOIN Aimag a1 ON a1.Code = a.AddrAimag) WHERE a.isAM5 = TRUE {1} AND DATEVALUE(a.MedeelsenOgnoo) BETWEEN #{2}# AND #{3}# ORDER BY p.ID) GROUP BY pID, gID) tbl ON tbl.gID = grp.gID ORDER BY pID, gID";
        /// <summary>
        /// Same column layout as queryNasology, but grouped by zone (pID) and aimag (gID), and
        /// ordered by pGroup within each zone. For AddrAimag '20' the gID becomes
        /// AddrAimag+'.'+AddrSum, so each sum there forms its own row. Placeholders: {0} stays
        /// literal for tomyo, and {1} and {2} take the dates; there is no location filter slot.
        /// </summary>
        private string queryAimag = "SELECT grp.pID AS pID, grp.gID AS gID, grp.pGroup AS pGroup, grp.gGroup AS gGroup, C1, C2, C3, C4, C5, C6, C7, C8, C9, C10, C11, tomyo, cntParent FROM (SELECT z.ID AS pID, a.[Code] AS gID, cnt.[cntParent], z.[ZoneName] AS pGroup, a.AimagNer AS gGroup FROM (Aimag a INNER JOIN [Zone] z ON z.ID = a.[ZoneID]) INNER JOIN (SELECT [ZoneID], COUNT(*) AS cntParent FROM Aimag GROUP BY ZoneID) AS cnt ON cnt.[ZoneID] = z.ID) grp LEFT JOIN ( SELECT gID, SUM(IIF(hEmchID = '1',1,0)) AS C1, SUM(IIF(hEmchID = '2',1,0)) AS C2, SUM(IIF(hEmchID = '3.1',1,0)) AS C3, SUM(IIF(hEmchID = '3.2',1,0)) AS C4, SUM(IIF(hEmchID = '3.3',1,0)) AS C5, SUM(IIF(hEmchID = '3.4',1,0)) AS C6,  SUM(IIF(hEmchID = '4',1,0)) AS C7,SUM(IIF(hEmchID = '5',1,0)) AS C8, SUM(IIF(hEmchID = '6',1,0)) AS C9, SUM(IIF(hEmchID = '7',1,0)) AS C10, SUM(IIF(hEmchID = '8',1,0)) AS C11, '=SUM(C{0}:M{0})' AS tomyo FROM (SELECT IIF(a.AddrAimag = '20', a.AddrAimag+'.'+a.AddrSum, a.AddrAimag) AS gID, a.RegisterID, a.ShinjilgeeBaUndeslel AS hEmchID, a.AddrAimag FROM ((IcdGroup1 g LEFT JOIN Morphology m ON m.GroupID = g.ID) LEFT JOIN AM5 a ON a.ICDCode = m.Code) WHERE a.isAM5 = TRUE AND DATEVALUE(a.MedeelsenOgnoo) BETWEEN #{1}# AND #{2}#) GROUP BY gID) tbl ON tbl.gID = grp.gID ORDER BY pID, gGroup";



        /// <summary>
        /// Stores the report parameters for use by EMT3035_Load, which the designer wires to the
        /// form's Load event, so nothing is queried until the form is shown.
        /// </summary>
        public EMT3035(DateTime begin, DateTime end, bool isAM5, string aimag, string type)
        {
            InitializeComponent();

            this.begin = begin;
            this.end = end;
            this.aimag = aimag;
            this.type = type;
            this.isAM5 = isAM5;
        }

        /// <summary>
        /// When isAM5 is false neither branch runs, so no workbook is created and the form only
        /// shows its label and close button.
        /// </summary>
        private void EMT3035_Load(object sender, EventArgs e)
        {
            if (isAM5)
            {
                if (type == "Аймгаар")
                {
                    // "{0}" is passed back as the first argument so the tomyo placeholder survives
                    // this Format call; GetSummaryReport fills it later with each row's sheet
                    // number.
                    string query = string.Format(queryAimag, "{0}", begin.ToString("yyyy-MM-dd"), end.ToString("yyyy-MM-dd"));
                    GetSummaryReport("Аймгийн нэр", query);
                }
                else
                {
                    string aSql = string.Empty;
                    // "0" means all locations, which leaves aSql empty so that the {1} slot adds
                    // no condition.
                    if(aimag != "0")
                    {
                        // Doubling single quotes keeps a quote inside the code from ending the SQL
                        // string literal.
                        string safeAimag = aimag == null ? null : aimag.Replace("'", "''");
                        // A dotted code is matched against the same AddrAimag+'.'+AddrSum form
                        // that queryAimag uses as its gID.
                        if (aimag.Contains("."))
                            aSql = string.Format("AND a.AddrAimag+'.'+a.AddrSum = '{0}'", safeAimag);
                        else
                            aSql = string.Format("AND a.AddrAimag = '{0}'", safeAimag);
                    }
                    string query = string.Format(queryNasology, "{0}", aSql, begin.ToString("yyyy-MM-dd"), end.ToString("yyyy-MM-dd"));

                    GetSummaryReport("Өвчний нэршил /ӨОУА-ХС-3/", query);
                }

            }
            else
            {

            }
        }

        /// <summary>
        /// sumType becomes the heading of column B; query must return the columns pID, gID, pGroup,
        /// gGroup, C1..C11, tomyo and cntParent. Any exception, including an empty result at
        /// Rows[0], is caught and shown in a message box, and this can leave a partly filled
        /// workbook open.
        /// </summary>
        private void GetSummaryReport(string sumType, string query)
        {
            try
            {
                xl = new Excel.Application();
                xl.Visible = false;

                wkb = xl.Workbooks.Add("WorkBook");
                ws = wkb.ActiveSheet;

                // Excel is made visible only after the workbook exists, and UserControl keeps it
                // open once this code stops referencing it.
                xl.Visible = true;
                xl.UserControl = true;

                ws.Range["A1"].Value = "ЭМТ-303.5 Хорт хавдрыг оношилсон шинжилгээний тайлан";
                ws.Range["A1:N1"].Merge();
                ws.Range["A1:N1"].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                // Rows 2 to 6 form the column header: Cells[row, col] is 1-based, so column 3 is
                // C. Row 6 numbers the columns, and data starts at row 7.
                ws.Cells[2, 1] = "М/Д";
                ws.Cells[2, 2] = sumType;
                ws.Cells[2, 3] = "Шинээр бүртгэгдсэн хорт хавдар";
                ws.Cells[3, 14] = "Бүгд";
                ws.Cells[3, 3] = "Бичил харуурын бус";
                ws.Cells[3, 10] = "Бичил харуураар";
                ws.Cells[4, 3] = "Нас баралтын гэрчилгээгээр";
                ws.Cells[4, 4] = "Эмнэлзүйн бүрдэл шинжээр";
                ws.Cells[4, 5] = "Дүрс оношилгоо";
                ws.Cells[4, 9] = "Иммунологи";
                ws.Cells[4, 10] = "Эсийн";
                ws.Cells[4, 11] = "Эдийн шинжилгээ үсэрхийлсэн эдээс";
                ws.Cells[4, 12] = "Эдийн шинжилгээ анхдагч эдээс";
                ws.Cells[3, 13] = "Мэдэхгүй";

                ws.Cells[5, 5] = "КТГ";
                ws.Cells[5, 6] = "Дуран";
                ws.Cells[5, 7] = "Рентген";
                ws.Cells[5, 8] = "ЭХО";

                ws.Cells[6, 2] = "A";
                ws.Cells[6, 3] = "1";
                ws.Cells[6, 4] = "2";
                ws.Cells[6, 5] = "3";
                ws.Cells[6, 9] = "4";
                ws.Cells[6, 10] = "5";
                ws.Cells[6, 11] = "6";
                ws.Cells[6, 12] = "7";
                ws.Cells[6, 13] = "8";
                ws.Cells[6, 14] = "9";

                // Each comma-separated address is merged on its own, joining the multi-row and
                // multi-column header cells built above.
                string merge = "A2:A6, B2:B5, C2:N2, C3:I3, J3:L3, M3:M5, N3:N5, C4:C5, D4:D5, E4:H4, I4:I5, J4:J5, K4:K5, L4:L5, E6:H6".Trim();
                string[] cellArray = merge.Split(',');
                foreach (string cell in cellArray)
                    ws.Range[cell].Merge();

                // Orientation 90 turns the narrow header text vertical, which is why row 5 gets
                // extra height.
                ws.Range["C4:D5"].Orientation = 90;
                ws.Range["I4:L5"].Orientation = 90;

                ws.Range["M3:M5"].Orientation = 90;
                ws.Range["N3:N5"].Orientation = 90;
                ws.Range["E5:H5"].Orientation = 90;
                ws.Range["A2:A6"].Orientation = 90;

                ws.Rows[5].RowHeight = 70;
                ws.Columns.AutoFit();

                ws.Range["C4:D5"].WrapText = true;
                ws.Range["E5:H5"].WrapText = true;
                ws.Range["I4:L5"].WrapText = true;

                ws.Range["B2:B4"].ColumnWidth = 18.43;
                ws.Range["C4:D4"].ColumnWidth = 6;
                ws.Range["I4:N4"].ColumnWidth = 6;
                ws.Range["E5:H5"].ColumnWidth = 4;

                ws.Cells.Font.Size = 9;
                ws.Cells.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;

                ws.Range["A2:A5"].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                ws.Range["B2:B5"].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                ws.Range["A2:N6"].Borders.Weight = Excel.XlBorderWeight.xlThin;

                // The later A1:N1 size of 14 overrides this value for the title cell.
                ws.Range["A1:K1"].Font.Size = 11;
                ws.Range["A1:N1"].Font.Bold = true;
                ws.Range["A1:N1"].Font.Size = 14;


                DataTable ochuunuud = Global.Connect.SelectTable(query);

                // Clone copies the schema without rows. pID and pGroup are dropped because the
                // group name goes into the gID column on header rows, cntParent because the sheet
                // has no column for it.
                DataTable newDt = ochuunuud.Clone();
                newDt.Columns.Remove("pID");
                newDt.Columns.Remove("pGroup");
                newDt.Columns.Remove("cntParent");

                // Object type lets the count columns and gID hold formula strings and group names
                // on subtotal rows; the change is allowed because the clone has no rows yet.
                newDt.Columns["gID"].DataType = typeof(Object);
                newDt.Columns["C1"].DataType = typeof(Object);
                newDt.Columns["C2"].DataType = typeof(Object);
                newDt.Columns["C3"].DataType = typeof(Object);
                newDt.Columns["C4"].DataType = typeof(Object);
                newDt.Columns["C5"].DataType = typeof(Object);
                newDt.Columns["C6"].DataType = typeof(Object);
                newDt.Columns["C7"].DataType = typeof(Object);
                newDt.Columns["C8"].DataType = typeof(Object);
                newDt.Columns["C9"].DataType = typeof(Object);
                newDt.Columns["C10"].DataType = typeof(Object);
                newDt.Columns["C11"].DataType = typeof(Object);

                // The first subtotal row always lands at sheet row 7, and its children fill rows 8
                // to cntParent+7; for example, cntParent 3 gives =SUM(C8:C10). gGroup is left
                // empty, which later marks the row as a subtotal.
                int pID = Convert.ToInt16(ochuunuud.Rows[0]["pID"]);
                DataRow dr = ochuunuud.Rows[0];
                DataRow newRow = newDt.NewRow();
                newRow["gID"] = dr["pGroup"];
                newRow["C1"] = string.Format("=SUM(C8:C{0})", Convert.ToInt16(ochuunuud.Rows[0]["cntParent"]) + 7);
                newRow["C2"] = string.Format("=SUM(D8:D{0})", Convert.ToInt16(ochuunuud.Rows[0]["cntParent"]) + 7);
                newRow["C3"] = string.Format("=SUM(E8:E{0})", Convert.ToInt16(ochuunuud.Rows[0]["cntParent"]) + 7);
                newRow["C4"] = string.Format("=SUM(F8:F{0})", Convert.ToInt16(ochuunuud.Rows[0]["cntParent"]) + 7);
                newRow["C5"] = string.Format("=SUM(G8:G{0})", Convert.ToInt16(ochuunuud.Rows[0]["cntParent"]) + 7);
                newRow["C6"] = string.Format("=SUM(H8:H{0})", Convert.ToInt16(ochuunuud.Rows[0]["cntParent"]) + 7);
                newRow["C7"] = string.Format("=SUM(I8:I{0})", Convert.ToInt16(ochuunuud.Rows[0]["cntParent"]) + 7);
                newRow["C8"] = string.Format("=SUM(J8:J{0})", Convert.ToInt16(ochuunuud.Rows[0]["cntParent"]) + 7);
                newRow["C9"] = string.Format("=SUM(K8:K{0})", Convert.ToInt16(ochuunuud.Rows[0]["cntParent"]) + 7);
                newRow["C10"] = string.Format("=SUM(L8:L{0})", Convert.ToInt16(ochuunuud.Rows[0]["cntParent"]) + 7);
                newRow["C11"] = string.Format("=SUM(M8:M{0})", Convert.ToInt16(ochuunuud.Rows[0]["cntParent"]) + 7);
                newRow["tomyo"] = string.Format("=SUM(N8:N{0})", Convert.ToInt16(ochuunuud.Rows[0]["cntParent"]) + 7);
                newDt.Rows.Add(newRow);

                // Rows must arrive grouped by pID with exactly cntParent rows per parent, as the
                // ORDER BY gives; otherwise the subtotal ranges cover the wrong rows.
                for (int i = 0; i < ochuunuud.Rows.Count; i++)
                {
                    DataRow row = ochuunuud.Rows[i];
                    // A new pID starts a subtotal row at sheet row Count+7. Example: after a
                    // 3-child parent, Count is 4, so with cntParent 2 the header is row 11 and the
                    // formula is =SUM(C12:C13), because {1}=4+8 and {0}=4+7+2.
                    if (Convert.ToInt16(ochuunuud.Rows[i]["pID"]) != pID)
                    {
                        newRow = newDt.NewRow();
                        newRow["gID"] = row["pGroup"];
                        newRow["C1"] = string.Format("=SUM(C{1}:C{0})", newDt.Rows.Count + 7 + Convert.ToInt16(ochuunuud.Rows[i]["cntParent"]), newDt.Rows.Count + 8);
                        newRow["C2"] = string.Format("=SUM(D{1}:D{0})", newDt.Rows.Count + 7 + Convert.ToInt16(ochuunuud.Rows[i]["cntParent"]), newDt.Rows.Count + 8);
                        newRow["C3"] = string.Format("=SUM(E{1}:E{0})", newDt.Rows.Count + 7 + Convert.ToInt16(ochuunuud.Rows[i]["cntParent"]), newDt.Rows.Count + 8);
                        newRow["C4"] = string.Format("=SUM(F{1}:F{0})", newDt.Rows.Count + 7 + Convert.ToInt16(ochuunuud.Rows[i]["cntParent"]), newDt.Rows.Count + 8);
                        newRow["C5"] = string.Format("=SUM(G{1}:G{0})", newDt.Rows.Count + 7 + Convert.ToInt16(ochuunuud.Rows[i]["cntParent"]), newDt.Rows.Count + 8);
                        newRow["C6"] = string.Format("=SUM(H{1}:H{0})", newDt.Rows.Count + 7 + Convert.ToInt16(ochuunuud.Rows[i]["cntParent"]), newDt.Rows.Count + 8);
                        newRow["C7"] = string.Format("=SUM(I{1}:I{0})", newDt.Rows.Count + 7 + Convert.ToInt16(ochuunuud.Rows[i]["cntParent"]), newDt.Rows.Count + 8);
                        newRow["C8"] = string.Format("=SUM(J{1}:J{0})", newDt.Rows.Count + 7 + Convert.ToInt16(ochuunuud.Rows[i]["cntParent"]), newDt.Rows.Count + 8);
                        newRow["C9"] = string.Format("=SUM(K{1}:K{0})", newDt.Rows.Count + 7 + Convert.ToInt16(ochuunuud.Rows[i]["cntParent"]), newDt.Rows.Count + 8);
                        newRow["C10"] = string.Format("=SUM(L{1}:L{0})", newDt.Rows.Count + 7 + Convert.ToInt16(ochuunuud.Rows[i]["cntParent"]), newDt.Rows.Count + 8);
                        newRow["C11"] = string.Format("=SUM(M{1}:M{0})", newDt.Rows.Count + 7 + Convert.ToInt16(ochuunuud.Rows[i]["cntParent"]), newDt.Rows.Count + 8);
                        newRow["tomyo"] = string.Format("=SUM(N{1}:N{0})", newDt.Rows.Count + 7 + Convert.ToInt16(ochuunuud.Rows[i]["cntParent"]), newDt.Rows.Count + 8);
                        pID = Convert.ToInt16(ochuunuud.Rows[i]["pID"]);
                        newDt.Rows.Add(newRow);
                    }

                    // Child row copied as-is; counts with no matching records come through the
                    // LEFT JOIN as DBNull and stay blank cells.
                    newRow = newDt.NewRow();
                    newRow["gID"] = row["gID"];
                    newRow["gGroup"] = row["gGroup"];
                    newRow["C1"] = row["C1"];
                    newRow["C2"] = row["C2"];
                    newRow["C3"] = row["C3"];
                    newRow["C4"] = row["C4"];
                    newRow["C5"] = row["C5"];
                    newRow["C6"] = row["C6"];
                    newRow["C7"] = row["C7"];
                    newRow["C8"] = row["C8"];
                    newRow["C9"] = row["C9"];
                    newRow["C10"] = row["C10"];
                    newRow["C11"] = row["C11"];
                    newRow["tomyo"] = row["tomyo"];

                    newDt.Rows.Add(newRow);
                }

                // The extra array row holds the grand totals line.
                object[,] values = new Object[newDt.Rows.Count + 1, newDt.Columns.Count];
                for (int i = 0; i < newDt.Rows.Count; i++)
                {
                    // Row i is written to sheet row i+7, so a child's "=SUM(C{0}:M{0})" becomes,
                    // for i=1, =SUM(C8:M8). Subtotal formulas have no placeholder and pass through
                    // unchanged.
                    newDt.Rows[i]["tomyo"] = string.Format(newDt.Rows[i]["tomyo"].ToString(), i + 7);

                    for (int j = 0; j < newDt.Columns.Count; j++)
                        values[i, j] = newDt.Rows[i][j];
                }

                // Columns C onward of this row are overwritten by the per-column formulas written
                // after the header-row scan.
                values[newDt.Rows.Count, 0] = newDt.Rows.Count + 1;
                values[newDt.Rows.Count, 1] = "Бүгд: ";
                for (int j = 2; j < newDt.Columns.Count; j++)
                    values[newDt.Rows.Count, j] = "=SUM(" + Global.GetColumnName(j + 1) + "6:" + Global.GetColumnName(j + 1) + (newDt.Rows.Count + 5) + ")";

                // rCnt is the sheet row of the totals line: array row k goes to sheet row k+7, and
                // the last index is Count.
                int rCnt = newDt.Rows.Count + 7;
                string cName = Global.GetColumnName(newDt.Columns.Count);
                string cells = cName + rCnt;
                // Writing the whole array in one Value2 call fills the block at once, and strings
                // starting with "=" are entered as formulas.
                ws.Range["A7:" + cells].Value2 = values;

                // Only subtotal rows (empty gGroup) are summed, so that child rows are not counted
                // twice. Row 7 is always the first subtotal, which is why q=0 is skipped when the
                // list is extended.
                string sumFormula = "=SUM(N7";
                for (int q = 0; q < newDt.Rows.Count; q++)
                {
                    if (newDt.Rows[q]["gGroup"].ToString() == string.Empty)
                    {
                        // Subtotal rows carry the group name in column A, so A and B are merged to
                        // give it room.
                        string cell = string.Format("A{0}:B{0}", q + 7);
                        ws.Range[cell].Merge();
                        cell = string.Format("A{0}:N{0}", q + 7);
                        ws.Range[cell].Font.Bold = true;
                        if (q > 0)
                        {
                            sumFormula += string.Format(", N{0}", q + 7);
                        }
                    }
                }
                sumFormula += ")";

                // Turns, for example, "=SUM(N7, N11)" into a template that each column fills in,
                // giving "=SUM(C7, C11)" for column C; SUM contains no N, so only the cell
                // references change.
                sumFormula = sumFormula.Replace("N", "{0}");

                // Columns 3..14 (C..N) of the totals row get the subtotal-only sum, replacing the
                // values written from the array.
                for (int j = 3; j <= newDt.Columns.Count; j++)
                {
                    ws.Range[Global.GetColumnName(j) + rCnt].Value = string.Format(sumFormula, Global.GetColumnName(j));
                }

                ws.Range["A1"].ColumnWidth = 3;
                ws.Range["B1"].ColumnWidth = 30;

                ws.Range["A7:B" + rCnt].HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                ws.Range["A1:B" + rCnt].WrapText = true;

                ws.Range[string.Format("A6:B{0}", rCnt)].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                ws.Range[string.Format("A6:B{0}", rCnt)].HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                // Extends the thin borders from the header down through the totals row.
                ws.Range["A6:N" + rCnt].Borders.Weight = Excel.XlBorderWeight.xlThin;
                ws.Range["N7:N" + rCnt].Font.Bold = true;
                ws.Range[string.Format("A{0}:N{0}", rCnt)].Font.Bold = true;
            }
            catch (Exception exc)
            {
                MessageBox.Show("Алдаа: " + exc.Message);
            }
        }

        /// <summary>
        /// Wired to the close button in the designer; closing the form leaves the Excel workbook
        /// open.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
