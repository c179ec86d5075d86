/*
 * Builds a clinical-stage cancer control report as a visible Excel workbook through Office
 * interop, leaving Excel open for the user to edit. GetSummaryReport1 first writes a fixed
 * five-row header, then runs the given query and reshapes its rows into a second DataTable. In
 * that table, a subtotal row is inserted before each run of rows that share a pID, and each detail
 * row's formula templates get their sheet row number filled in. The table is written into the
 * sheet from A6 in one block. A final row then sums only the subtotal rows, and the sheet is
 * formatted and frozen at C6.
 */
#region Using Directives

using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using System.Windows.Forms;

using Excel = Microsoft.Office.Interop.Excel;

#endregion

namespace SmartCancerWindows.Forms.CrystalForms
{
	public partial class EMT3034 : Form
	{
        /// <summary>
        /// sumType becomes the header of column B. query must return pID, pGroup, cntParent, gID,
        /// gGroup and C1..C32, with rows of one pID adjacent and cntParent equal to that group's
        /// row count; the subtotal formulas assume this.
        /// </summary>
        private void GetSummaryReport1(string sumType, string query)
        {
            Excel.Application excel = new Excel.Application();
            excel.Visible = false;
            Excel._Workbook book = excel.Workbooks.Add("WorkBook");
            Excel._Worksheet sheet = book.ActiveSheet;
            // Setting UserControl keeps Excel running and owned by the user after this method
            // returns, so the workbook stays open rather than being closed here.
            excel.Visible = true;
            excel.UserControl = true;

            sheet.Range["A1", Missing.Value].Value = "ЭМТ-303.4 Улсын хэмжээний хорт хавдрын хяналтын тайлан /Эмнэлзүйн ангилалаар/";
            sheet.Range["A1:Y1", Missing.Value].Merge(Missing.Value);
            sheet.Range["A1:Y1", Missing.Value].HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;

            // Row 2 holds top-level group headings, row 3 sub-headings, row 4 leaf headings. The
            // merges below span each heading over the columns it covers.
            sheet.Cells[2, 1].Value = "М/Д";
            sheet.Cells[2, 2].Value = sumType;
            sheet.Cells[2, 3].Value = "Тайлангийн эхэнд байсан";
            sheet.Cells[2, 4].Value = "Хяналтанд шинээр авсан";
            sheet.Cells[2, 5].Value = "Үүнээс";
            sheet.Cells[2, 7].Value = "Шинээр бүртгэгдсэн хавдрын үе шат /Эмнэлзүй/";
            sheet.Cells[2, 11].Value = "Тайлангийн хугацаанд";
            sheet.Cells[2, 16].Value = "Тайлангийн эцэст байгаа";
            sheet.Cells[2, 17].Value = "Үүнээс";
            sheet.Cells[2, 23].Value = "Амьдарч байгаа хугацаа";
            sheet.Cells[2, 34].Value = "Бүгд";
            sheet.Cells[3, 14].Value = "Үүнээс";
            sheet.Cells[3, 17].Value = "Хүйс";
            sheet.Cells[3, 19].Value = "Үе шат /Эмнэлзүй/";
            sheet.Cells[4, 5].Value = "Шилжиж ирсэн";
            sheet.Cells[4, 6].Value = "Шинээр бүртгэгдсэн";
            sheet.Cells[4, 7].Value = "Эмнэлзүйн I";
            sheet.Cells[4, 8].Value = "Эмнэлзүйн II";
            sheet.Cells[4, 9].Value = "Эмнэлзүйн III";
            sheet.Cells[4, 10].Value = "Эмнэлзүйн IV";
            sheet.Cells[4, 11].Value = "Хяналтаас гарсан";
            sheet.Cells[4, 12].Value = "Шилжиж явсан";
            sheet.Cells[4, 13].Value = "Нас барсан бүгд";
            sheet.Cells[4, 14].Value = "Хорт хавдрын улмаас";
            sheet.Cells[4, 15].Value = "Бусад шалтгаанаар";
            sheet.Cells[4, 17].Value = "Эр";
            sheet.Cells[4, 18].Value = "Эм";
            sheet.Cells[4, 19].Value = "Эмнэлзүйн I";
            sheet.Cells[4, 20].Value = "Эмнэлзүйн II";
            sheet.Cells[4, 21].Value = "Эмнэлзүйн III";
            sheet.Cells[4, 22].Value = "Эмнэлзүйн IV";
            sheet.Cells[4, 23].Value = "1 хүртэл";
            sheet.Cells[4, 24].Value = "1-2 жил";
            sheet.Cells[4, 25].Value = "2-3 жил";
            sheet.Cells[4, 26].Value = "3-4 жил";
            sheet.Cells[4, 27].Value = "4-5 жил";
            sheet.Cells[4, 28].Value = "5-6 жил";
            sheet.Cells[4, 29].Value = "6-7 жил";
            sheet.Cells[4, 30].Value = "7-8 жил";
            sheet.Cells[4, 31].Value = "8-9 жил";
            sheet.Cells[4, 32].Value = "9-10 жил";
            sheet.Cells[4, 33].Value = "10 ба түүнээс дээш";

            // Row 5 numbers the data columns: A for the label column, then 1 to 32 for C1..C32.
            sheet.Cells[5, 2].Value = "A";
            sheet.Cells[5, 3].Value = "1";
            sheet.Cells[5, 4].Value = "2";
            sheet.Cells[5, 5].Value = "3";
            sheet.Cells[5, 6].Value = "4";
            sheet.Cells[5, 7].Value = "5";
            sheet.Cells[5, 8].Value = "6";
            sheet.Cells[5, 9].Value = "7";
            sheet.Cells[5, 10].Value = "8";
            sheet.Cells[5, 11].Value = "9";
            sheet.Cells[5, 12].Value = "10";
            sheet.Cells[5, 13].Value = "11";
            sheet.Cells[5, 14].Value = "12";
            sheet.Cells[5, 15].Value = "13";
            sheet.Cells[5, 16].Value = "14";
            sheet.Cells[5, 17].Value = "15";
            sheet.Cells[5, 18].Value = "16";
            sheet.Cells[5, 19].Value = "17";
            sheet.Cells[5, 20].Value = "18";
            sheet.Cells[5, 21].Value = "19";
            sheet.Cells[5, 22].Value = "20";
            sheet.Cells[5, 23].Value = "21";
            sheet.Cells[5, 24].Value = "22";
            sheet.Cells[5, 25].Value = "23";
            sheet.Cells[5, 26].Value = "24";
            sheet.Cells[5, 27].Value = "25";
            sheet.Cells[5, 28].Value = "26";
            sheet.Cells[5, 29].Value = "27";
            sheet.Cells[5, 30].Value = "28";
            sheet.Cells[5, 31].Value = "29";
            sheet.Cells[5, 32].Value = "30";
            sheet.Cells[5, 33].Value = "31";
            sheet.Cells[5, 34].Value = "32";

            // Each comma-separated address is merged as its own block; a single Range over the
            // whole list would merge it differently.
            string rpos = @"A1:AJ1,A2:A5,B2:B4,C2:C4,D2:D4,E2:F3,G2:J3,K2:O2,P2:P4,N3:O3,Q2:V2,Q3:R3,S3:V3,W2:AG3,AH2:AH4,K3:K4,L3:L4,M3:M4";
            string[] items = rpos.Split(',');
            foreach (string item in items)
                sheet.Range[item, Missing.Value].Merge(Missing.Value);

            // Orientation 90 turns the narrow header text vertical so the columns stay thin.
            rpos = @"A2:A5,C2:D4,E4:K4,K3:M4,N4:P4,P2:P4,R4:AI4,AJ2:AJ4";
            items = rpos.Split(',');
            foreach (string item in items)
                sheet.Range[item, Missing.Value].Orientation = 90;

            rpos = @"A2:A5, B2:B4, E2:K3, Y2:AI3, C2:D4, E4:K4, L3:N4, O4:P4, Q2:Q4, R4:AI4, AJ2:AJ4";
            items = rpos.Split(',');
            foreach (string item in items)
                sheet.Range[item, Missing.Value].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

            rpos = @"A1:AJ1, A2:A5, B2:B4, E2:K3, Y2:AI3, C2:D4, E4:K4, L3:N4, O4:P4, Q2:Q4, R4:AI4, AJ2:AJ4, W2:AG3, K2:O2, N3:O3";
            items = rpos.Split(',');
            foreach (string item in items)
                sheet.Range[item, Missing.Value].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;

            sheet.Range["G2:J3", Missing.Value].WrapText = true;
            sheet.Cells.Font.Size = 9;
            sheet.Range["A1:AH1", Missing.Value].Font.Size = 14;
            sheet.Range["A1:AH1", Missing.Value].Font.Bold = true;
            sheet.Columns.AutoFit();
            sheet.Range["A2:AH5", Missing.Value].Borders.Weight = Excel.XlBorderWeight.xlThin;

            DataTable dt, dt1;
            dt = Global.Connect.SelectTable(query);
            // Clone copies only the schema. The grouping columns are removed, and gID and C1..C32
            // become object so they can hold formula strings as well as numbers.
            dt1 = dt.Clone();
            dt1.Columns.Remove("pID");
            dt1.Columns.Remove("pGroup");
            dt1.Columns.Remove("cntParent");
            dt1.Columns["gID"].DataType = typeof(object);
            for (int c = 1; c <= 32; c++)
                dt1.Columns["C" + c].DataType = typeof(object);

            // Row 0 is read unconditionally, so an empty result throws here. Convert.ToInt16
            // throws OverflowException for a pID outside the short range.
            int pID = Convert.ToInt16(dt.Rows[0]["pID"]);
            DataRow dr = dt.Rows[0];
            DataRow dr1 = dt1.NewRow();
            dr1["gID"] = dr["pGroup"];
            // The first subtotal row lands on sheet row 6, and its children on rows 7 onward. With
            // cntParent 3, C1 gets =SUM(x7:x9), where x is the name of column 3.
            for (int c = 1; c <= 32; c++)
                dr1["C" + c] = string.Format("=SUM({0}7:{0}{1})", Global.GetColumnName(c + 2), Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6);
            dt1.Rows.Add(dr1);

            // Row 0 shares the starting pID, so no extra subtotal is added for it. The subtotal
            // was already added above.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dr = dt.Rows[i];
                // A new pID starts a new group. dt1.Rows.Count + 6 is the sheet row this subtotal
                // takes. For example, after one subtotal and 3 children (4 rows), it lands on row
                // 10 and sums rows 11 through 10 + cntParent.
                if (Convert.ToInt16(dt.Rows[i]["pID"]) != pID)
                {
                    dr1 = dt1.NewRow();
                    dr1["gID"] = dr["pGroup"];
                    for (int c = 1; c <= 32; c++)
                        dr1["C" + c] = string.Format("=SUM({0}{2}:{0}{1})", Global.GetColumnName(c + 2), dt1.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt1.Rows.Count + 7);
                    pID = Convert.ToInt16(dt.Rows[i]["pID"]);
                    dt1.Rows.Add(dr1);
                }

                // Subtotal rows never set gGroup. Detail rows need a non-empty gGroup, or the loop
                // near the end would treat them as subtotals.
                dr1 = dt1.NewRow();
                dr1["gID"] = dr["gID"];
                dr1["gGroup"] = dr["gGroup"];
                for (int c = 1; c <= 32; c++)
                    dr1["C" + c] = dr["C" + c];
                // The query supplies C2, C4, C11, C14 and C32 as format strings. {0} becomes this
                // row's own sheet row, so a detail row at sheet row 8 gets 8.
                dr1["C2"] = string.Format(dr1["C2"].ToString(), dt1.Rows.Count + 6);
                dr1["C4"] = string.Format(dr1["C4"].ToString(), dt1.Rows.Count + 6);
                dr1["C11"] = string.Format(dr["C11"].ToString(), dt1.Rows.Count + 6);
                dr1["C14"] = string.Format(dr1["C14"].ToString(), dt1.Rows.Count + 6);
                dr1["C32"] = string.Format(dr1["C32"].ToString(), dt1.Rows.Count + 6);
                dt1.Rows.Add(dr1);
            }

            // One extra row is reserved for the grand total.
            object[,] values = new object[dt1.Rows.Count + 1, dt1.Columns.Count];

            int r;
            for (r = 0; r < dt1.Rows.Count; r++)
            {
                for (int c = 0; c < dt1.Columns.Count; c++)
                    values[r, c] = dt1.Rows[r][c];
            }

            // Sheet row 6 + n follows dt1 row n, so the total row sits at dt1.Rows.Count + 6.
            int rownum = dt1.Rows.Count + 6;
            string colName = Global.GetColumnName(dt1.Columns.Count);
            string totalColumn = colName + rownum;

            // These SUMs span every row, subtotals included. From column 3 on they are overwritten
            // below with sums of subtotal rows only; the loop starts at c = 2, which is the
            // sheet's third column.
            values[r, 0] = r + 1;
            values[r, 1] = "Бүгд: ";
            for (int c = 2; c < dt1.Columns.Count; c++)
                values[r, c] = "=SUM(" + Global.GetColumnName(c + 1) + "6:" + Global.GetColumnName(c + 1) + (dt1.Rows.Count + 5) + ")";

            // Writing the whole array at once avoids one interop call per cell. The target range
            // must match the array's size, which totalColumn ensures.
            sheet.Range["A6:" + totalColumn, Missing.Value].Value2 = values;

            sheet.Range[string.Format("B6:B{0}", rownum), Missing.Value].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
            sheet.Range[string.Format("B6:B{0}", rownum), Missing.Value].HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;

            // Row 6 always holds the first subtotal, so it starts the list, and i = 0 is skipped
            // below to avoid adding it twice.
            string formula = "=SUM(AH6";
            for (int i = 0; i < dt1.Rows.Count; i++)
            {
                // An empty gGroup marks a subtotal row. Its label spans A:B, and the row is
                // bolded.
                if (dt1.Rows[i]["gGroup"].ToString() == string.Empty)
                {
                    string range = string.Format("A{0}:B{0}", i + 6);
                    sheet.Range[range, Missing.Value].Merge(Missing.Value);
                    range = string.Format("A{0}:AH{0}", i + 6);
                    sheet.Range[range, Missing.Value].Font.Bold = true;
                    if (i > 0)
                    {
                         formula += string.Format(", AH{0}", i + 6);
                    }
                }

            }
            formula += ")";
            // "AH" acts as a placeholder and becomes {0}. With subtotals on rows 6 and 10, column
            // C gets =SUM(C6, C10).
            formula = formula.Replace("AH", "{0}");

            // Starting at column 3 leaves the row number and the "Бүгд: " label untouched.
            for (int i = 3; i <= dt1.Columns.Count; i++)
            {
                sheet.Range[Global.GetColumnName(i) + rownum, Missing.Value].Value = string.Format(formula, Global.GetColumnName(i));
            }

            sheet.Columns.AutoFit();
            // Column B is widened after AutoFit so long group names wrap within 30 characters
            // instead of stretching the column.
            sheet.Range["B1", Missing.Value].ColumnWidth = 30;

            sheet.Range["A1:B" + rownum, Missing.Value].WrapText = true;
            sheet.Range["B6:" + totalColumn, Missing.Value].NumberFormat = "General";
            sheet.Range["A6:" + totalColumn, Missing.Value].Borders.Weight = Excel.XlBorderWeight.xlThin;
            sheet.Range["B6:" + totalColumn, Missing.Value].Font.Size = 8;
            sheet.Range[string.Format("AH6:AH{0}", rownum), Missing.Value].Font.Bold = true;
            sheet.Range[string.Format("A{0}:AH{0}", rownum), Missing.Value].Font.Bold = true;
            // Selecting C6 before FreezePanes keeps rows 1 to 5 and columns A and B fixed while
            // scrolling.
            sheet.Range["C6", Missing.Value].Select();
            book.Windows[1].FreezePanes = true;
            sheet.Columns.AutoFit();
        }

	}
}
