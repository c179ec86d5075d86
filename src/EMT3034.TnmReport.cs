/*
 * Exports a grouped summary report to an Excel worksheet through Office interop: a five-row
 * header, then one block of rows per parent group. GetSummaryReport starts Excel and lays out the
 * merged, rotated header cells. It then runs the query and reshapes the rows into a second
 * DataTable that holds, for each pID, a subtotal row of SUM formulas followed by that group's
 * detail rows. That table is copied into a two-dimensional array and written in one assignment
 * starting at A6. A grand-total row summing only the subtotal rows is then set, and the sheet is
 * formatted and frozen below the header.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Reflection;

namespace SmartCancerWindows.Forms.CrystalForms
{
    public partial class EMT3034 : Form
    {
        /// <summary>
        /// Builds the TNM stage report in a new, visible Excel workbook. sumType labels column B.
        /// query must return pID, pGroup, cntParent, gID, gGroup and C1..C34, sorted so each
        /// pID's rows are together.
        /// </summary>
        private void GetSummaryReport(string sumType, string query)
        {
            // Excel starts hidden while the workbook and sheet are created; the sheet taken from
            // ActiveSheet is the one every later call writes to.
            Microsoft.Office.Interop.Excel.Application excel = new Microsoft.Office.Interop.Excel.Application();
            excel.Visible = false;
            Microsoft.Office.Interop.Excel._Workbook workbook = excel.Workbooks.Add("WorkBook");
            Microsoft.Office.Interop.Excel._Worksheet worksheet = workbook.ActiveSheet;
            // From here on Excel is shown, so the formatting and data appear in the open window as
            // they are written, and UserControl is set true for this instance.
            excel.Visible = true;
            excel.UserControl = true;

            // The title is first merged across A1:Y1 and right-aligned, but the A1:AJ1 merge and
            // the centring loop further down widen and recentre it.
            worksheet.Range["A1"].Value = "ЭМТ-303.4 Улсын хэмжээний хорт хавдрын хяналтын тайлан /TNM ангилалаар/";

            worksheet.Range["A1:Y1"].Merge();
            worksheet.Range["A1:Y1"].HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignRight;

            // Row 2 holds the top-level captions, each written in the first cell of a block that
            // the merge list below joins; for example G2 heads the TNM stage block G2:K3.
            worksheet.Cells[2, 1].Value = "М/Д";
            worksheet.Cells[2, 2].Value = sumType;
            worksheet.Cells[2, 3].Value = "Тайлангийн эхэнд байсан";
            worksheet.Cells[2, 4].Value = "Хяналтанд шинээр авсан";
            worksheet.Cells[2, 5].Value = "Үүнээс";
            worksheet.Cells[2, 7].Value = "Шинээр бүртгэгдсэн хавдрын үе шат /TNM/";
            worksheet.Cells[2, 12].Value = "Тайлангийн хугацаанд";
            worksheet.Cells[2, 17].Value = "Тайлангийн эцэст байгаа";
            worksheet.Cells[2, 18].Value = "Үүнээс";
            worksheet.Cells[2, 25].Value = "Амьдарч байгаа хугацаа";
            worksheet.Cells[2, 36].Value = "Бүгд";

            // Rows 3 and 4 hold the sub-captions: row 4 gives one label per data column from E to
            // AI, with the survival-time buckets filling Y to AI.
            worksheet.Cells[3, 15].Value = "Үүнээс";
            worksheet.Cells[3, 18].Value = "Хүйс";
            worksheet.Cells[3, 20].Value = "Үе шат /TNM/";
            worksheet.Cells[4, 5].Value = "Шилжиж ирсэн";
            worksheet.Cells[4, 6].Value = "Шинээр бүртгэгдсэн";
            worksheet.Cells[4, 7].Value = "Байран өмөн";
            worksheet.Cells[4, 8].Value = "Т1";
            worksheet.Cells[4, 9].Value = "Т2";
            worksheet.Cells[4, 10].Value = "Т3";
            worksheet.Cells[4, 11].Value = "Т4";
            worksheet.Cells[4, 12].Value = "Хяналтаас гарсан";
            worksheet.Cells[4, 13].Value = "Шилжиж явсан";
            worksheet.Cells[4, 14].Value = "Нас барсан бүгд";
            worksheet.Cells[4, 15].Value = "Хорт хавдрын улмаас";
            worksheet.Cells[4, 16].Value = "Бусад шалтгаанаар";
            worksheet.Cells[4, 18].Value = "Эр";
            worksheet.Cells[4, 19].Value = "Эм";
            worksheet.Cells[4, 20].Value = "Байран өмөн";
            worksheet.Cells[4, 21].Value = "Т1";
            worksheet.Cells[4, 22].Value = "Т2";
            worksheet.Cells[4, 23].Value = "Т3";
            worksheet.Cells[4, 24].Value = "Т4";
            worksheet.Cells[4, 25].Value = "1 хүртэл";
            worksheet.Cells[4, 26].Value = "1-2 жил";
            worksheet.Cells[4, 27].Value = "2-3 жил";
            worksheet.Cells[4, 28].Value = "3-4 жил";
            worksheet.Cells[4, 29].Value = "4-5 жил";
            worksheet.Cells[4, 30].Value = "5-6 жил";
            worksheet.Cells[4, 31].Value = "6-7 жил";
            worksheet.Cells[4, 32].Value = "7-8 жил";
            worksheet.Cells[4, 33].Value = "8-9 жил";
            worksheet.Cells[4, 34].Value = "9-10 жил";
            worksheet.Cells[4, 35].Value = "10 ба түүнээс дээш";

            //Colum A
            worksheet.Cells[5, 2].Value = "A";
            // Row 5 numbers the data columns 1 to 34 from C to AJ, which matches C1..C34 of the
            // query result; B5 marks the label column and A5 falls inside the merged A2:A5
            // caption.
            worksheet.Cells[5, 3].Value = "1";
            worksheet.Cells[5, 4].Value = "2";
            worksheet.Cells[5, 5].Value = "3";
            worksheet.Cells[5, 6].Value = "4";
            worksheet.Cells[5, 7].Value = "5";
            worksheet.Cells[5, 8].Value = "6";
            worksheet.Cells[5, 9].Value = "7";
            worksheet.Cells[5, 10].Value = "8";
            worksheet.Cells[5, 11].Value = "9";
            worksheet.Cells[5, 12].Value = "10";
            worksheet.Cells[5, 13].Value = "11";
            worksheet.Cells[5, 14].Value = "12";
            worksheet.Cells[5, 15].Value = "13";
            worksheet.Cells[5, 16].Value = "14";
            worksheet.Cells[5, 17].Value = "15";
            worksheet.Cells[5, 18].Value = "16";
            worksheet.Cells[5, 19].Value = "17";
            worksheet.Cells[5, 20].Value = "18";
            worksheet.Cells[5, 21].Value = "19";
            worksheet.Cells[5, 22].Value = "20";
            worksheet.Cells[5, 23].Value = "21";
            worksheet.Cells[5, 24].Value = "22";
            worksheet.Cells[5, 25].Value = "23";
            worksheet.Cells[5, 26].Value = "24";
            worksheet.Cells[5, 27].Value = "25";
            worksheet.Cells[5, 28].Value = "26";
            worksheet.Cells[5, 29].Value = "27";
            worksheet.Cells[5, 30].Value = "28";
            worksheet.Cells[5, 31].Value = "29";
            worksheet.Cells[5, 32].Value = "30";
            worksheet.Cells[5, 33].Value = "31";
            worksheet.Cells[5, 34].Value = "32";
            worksheet.Cells[5, 35].Value = "33";
            worksheet.Cells[5, 36].Value = "34";

            // The merged blocks give the header its shape: for example L2:P2 spans the in-period
            // columns, while L3:L4, M3:M4 and N3:N4 let those three captions fill two rows each.
            string rangeSection = @"A1:AJ1, A2:A5, B2:B4, C2:C4, D2:D4, E2:F3, G2:K3, L2:P2, Q2:Q4, O3:P3, R2:X2, R3:S3, T3:X3, Y2:AI3, AJ2:AJ4, L3:L4, M3:M4, N3:N4";
            foreach (string range in rangeSection.Trim().Split(','))
            {
                worksheet.Range[range].Merge();
            }

            // Orientation 90 turns the text to read bottom-to-top, so these narrow column captions
            // take height rather than width.
            string rangeSection2 = @"A2:A5, C2:D4, E4:K4, L3:N4, O4:P4, Q2:Q4, R4:AI4, AJ2:AJ4";

            foreach (string range in rangeSection2.Trim().Split(','))
            {
                worksheet.Range[range].Orientation = 90;
            }

            string rangeText = @"A2:A5, B2:B4, E2:K3, Y2:AI3, C2:D4, E4:K4, L3:N4, O4:P4, Q2:Q4, R4:AI4, AJ2:AJ4";

            foreach (string range in rangeText.Trim().Split(','))
            {
                worksheet.Range[range].VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;
            }

            // Horizontal centring is applied after the earlier right alignment, so A1:AJ1 ends up
            // centred.
            string horizontalAlignment = @"A1:AJ1, A2:A5, B2:B4, E2:K3, Y2:AI3, C2:D4, E4:K4, L3:N4, O4:P4, Q2:Q4, R4:AI4, AJ2:AJ4, R2:X3, L2:P2, O3:P3";

            foreach (string range in horizontalAlignment.Trim().Split(','))
            {
                worksheet.Range[range].HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            }

            // Wrapping lets the long TNM stage caption break over the two merged rows instead of
            // widening G to K.
            worksheet.Range["G2:K3"].WrapText = true;

            // Font sizes go from broad to narrow: the whole sheet gets 9, then the title 14 bold,
            // and the data rows are set to 8 further down.
            worksheet.Cells.Font.Size = 9;

            worksheet.Range["A1:AH1"].Font.Size = 14;
            worksheet.Range["A1:AH1"].Font.Bold = true;

            // This first AutoFit sizes the columns to the header text only; it runs again once the
            // data is in.
            worksheet.Columns.AutoFit();

            //--border
            worksheet.Range["A2:AJ5"].Borders.Weight = Microsoft.Office.Interop.Excel.XlBorderWeight.xlThin;

            //Мэдээллийг оруулж ирэх
            DataTable dtb1 = Global.Connect.SelectTable(query);
            // dtb2 is the shape of what goes onto the sheet. Once the three grouping columns are
            // removed, its columns in order are gID, gGroup and C1..C34, which land in A, B and
            // C..AJ because the array is written from column A.
            DataTable dtb2 = dtb1.Clone();
            dtb2.Columns.Remove("pID");
            dtb2.Columns.Remove("pGroup");
            dtb2.Columns.Remove("cntParent");
            // gID and C1..C34 become object columns so they can hold group labels and formula
            // strings as well as the query's numbers; the type can still change because the clone
            // has no rows yet.
            dtb2.Columns["gID"].DataType = typeof(object);
            dtb2.Columns["C1"].DataType = typeof(object);
            dtb2.Columns["C2"].DataType = typeof(object);
            dtb2.Columns["C3"].DataType = typeof(object);
            dtb2.Columns["C4"].DataType = typeof(object);
            dtb2.Columns["C5"].DataType = typeof(object);
            dtb2.Columns["C6"].DataType = typeof(object);
            dtb2.Columns["C7"].DataType = typeof(object);
            dtb2.Columns["C8"].DataType = typeof(object);
            dtb2.Columns["C9"].DataType = typeof(object);
            dtb2.Columns["C10"].DataType = typeof(object);
            dtb2.Columns["C11"].DataType = typeof(object);
            dtb2.Columns["C12"].DataType = typeof(object);
            dtb2.Columns["C13"].DataType = typeof(object);
            dtb2.Columns["C14"].DataType = typeof(object);
            dtb2.Columns["C15"].DataType = typeof(object);
            dtb2.Columns["C16"].DataType = typeof(object);
            dtb2.Columns["C17"].DataType = typeof(object);
            dtb2.Columns["C18"].DataType = typeof(object);
            dtb2.Columns["C19"].DataType = typeof(object);
            dtb2.Columns["C20"].DataType = typeof(object);
            dtb2.Columns["C21"].DataType = typeof(object);
            dtb2.Columns["C22"].DataType = typeof(object);
            dtb2.Columns["C23"].DataType = typeof(object);
            dtb2.Columns["C24"].DataType = typeof(object);
            dtb2.Columns["C25"].DataType = typeof(object);
            dtb2.Columns["C26"].DataType = typeof(object);
            dtb2.Columns["C27"].DataType = typeof(object);
            dtb2.Columns["C28"].DataType = typeof(object);
            dtb2.Columns["C29"].DataType = typeof(object);
            dtb2.Columns["C30"].DataType = typeof(object);
            dtb2.Columns["C31"].DataType = typeof(object);
            dtb2.Columns["C32"].DataType = typeof(object);
            dtb2.Columns["C33"].DataType = typeof(object);
            dtb2.Columns["C34"].DataType = typeof(object);
            // pID tracks the group being copied and starts at the first row's group, so the loop
            // below adds no second subtotal row for it. An empty result fails here at Rows[0]
            // after the header is already written, and pID or cntParent values outside the Int16
            // range throw on conversion.
            Int16 pID = Convert.ToInt16(dtb1.Rows[0]["pID"]);
            DataRow dr = dtb1.Rows[0];
            DataRow newRow = dtb2.NewRow();
            newRow["gID"] = dr["pGroup"];
            // The first subtotal row is dtb2 row 0, which is sheet row 6, so its detail rows run
            // from 7 to cntParent + 6; with cntParent = 3 this gives =SUM(C7:C9).
            newRow["C1"] = string.Format("=SUM(C7:C{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C2"] = string.Format("=SUM(D7:D{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C3"] = string.Format("=SUM(E7:E{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C4"] = string.Format("=SUM(F7:F{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C5"] = string.Format("=SUM(G7:G{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C6"] = string.Format("=SUM(H7:H{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C7"] = string.Format("=SUM(I7:I{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C8"] = string.Format("=SUM(J7:J{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C9"] = string.Format("=SUM(K7:K{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C10"] = string.Format("=SUM(L7:L{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C11"] = string.Format("=SUM(M7:M{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C12"] = string.Format("=SUM(N7:N{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C13"] = string.Format("=SUM(O7:O{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C14"] = string.Format("=SUM(P7:P{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C15"] = string.Format("=SUM(Q7:Q{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C16"] = string.Format("=SUM(R7:R{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C17"] = string.Format("=SUM(S7:S{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C18"] = string.Format("=SUM(T7:T{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C19"] = string.Format("=SUM(U7:U{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C20"] = string.Format("=SUM(V7:V{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C21"] = string.Format("=SUM(W7:W{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C22"] = string.Format("=SUM(X7:X{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C23"] = string.Format("=SUM(Y7:Y{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C24"] = string.Format("=SUM(Z7:Z{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C25"] = string.Format("=SUM(AA7:AA{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C26"] = string.Format("=SUM(AB7:AB{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C27"] = string.Format("=SUM(AC7:AC{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C28"] = string.Format("=SUM(AD7:AD{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C29"] = string.Format("=SUM(AE7:AE{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C30"] = string.Format("=SUM(AF7:AF{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C31"] = string.Format("=SUM(AG7:AG{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C32"] = string.Format("=SUM(AH7:AH{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C33"] = string.Format("=SUM(AI7:AI{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            newRow["C34"] = string.Format("=SUM(AJ7:AJ{0})", Convert.ToInt16(dtb1.Rows[0]["cntParent"]) + 6);
            // The subtotal row is added before the loop so that dtb2.Rows.Count, used for every
            // row number below, already counts it.
            dtb2.Rows.Add(newRow);
            // Every query row becomes one detail row, and a change of pID first inserts a subtotal
            // row for the new group. The SUM ranges are right only if each group's rows are
            // contiguous and cntParent equals the number of rows in that group.
            for (int i = 0; i < dtb1.Rows.Count; i++)
            {
                dr = dtb1.Rows[i];
                if (Convert.ToInt16(dtb1.Rows[i]["pID"]) != pID)
                {
                    newRow = dtb2.NewRow();
                    newRow["gID"] = dr["pGroup"];
                    // With n rows already in dtb2, the subtotal goes to sheet row n + 6 and its
                    // details to rows n + 7 to n + 6 + cntParent; n = 4 and cntParent = 2 give
                    // =SUM(C11:C12) on row 10. Argument {1} is the start row and {0} the end row.
                    newRow["C1"] = string.Format("=SUM(C{1}:C{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C2"] = string.Format("=SUM(D{1}:D{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C3"] = string.Format("=SUM(E{1}:E{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C4"] = string.Format("=SUM(F{1}:F{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C5"] = string.Format("=SUM(G{1}:G{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C6"] = string.Format("=SUM(H{1}:H{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C7"] = string.Format("=SUM(I{1}:I{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C8"] = string.Format("=SUM(J{1}:J{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C9"] = string.Format("=SUM(K{1}:K{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C10"] = string.Format("=SUM(L{1}:L{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C11"] = string.Format("=SUM(M{1}:M{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C12"] = string.Format("=SUM(N{1}:N{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C13"] = string.Format("=SUM(O{1}:O{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C14"] = string.Format("=SUM(P{1}:P{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C15"] = string.Format("=SUM(Q{1}:Q{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C16"] = string.Format("=SUM(R{1}:R{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C17"] = string.Format("=SUM(S{1}:S{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C18"] = string.Format("=SUM(T{1}:T{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C19"] = string.Format("=SUM(U{1}:U{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C20"] = string.Format("=SUM(V{1}:V{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C21"] = string.Format("=SUM(W{1}:W{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C22"] = string.Format("=SUM(X{1}:X{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C23"] = string.Format("=SUM(Y{1}:Y{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C24"] = string.Format("=SUM(Z{1}:Z{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C25"] = string.Format("=SUM(AA{1}:AA{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C26"] = string.Format("=SUM(AB{1}:AB{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C27"] = string.Format("=SUM(AC{1}:AC{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C28"] = string.Format("=SUM(AD{1}:AD{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C29"] = string.Format("=SUM(AE{1}:AE{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C30"] = string.Format("=SUM(AF{1}:AF{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C31"] = string.Format("=SUM(AG{1}:AG{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C32"] = string.Format("=SUM(AH{1}:AH{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C33"] = string.Format("=SUM(AI{1}:AI{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    newRow["C34"] = string.Format("=SUM(AJ{1}:AJ{0})", dtb2.Rows.Count + 6 + Convert.ToInt16(dtb1.Rows[i]["cntParent"]), dtb2.Rows.Count + 7);
                    // pID moves to the new group only after its subtotal row is built, so the
                    // following rows of the same group do not trigger another one.
                    pID = Convert.ToInt16(dtb1.Rows[i]["pID"]);
                    dtb2.Rows.Add(newRow);
                }

                // The detail row keeps gID and its gGroup, while subtotal rows leave gGroup empty;
                // the bolding and grand-total steps below tell the two kinds apart by that.
                newRow = dtb2.NewRow();
                newRow["gID"] = dr["gID"];
                newRow["gGroup"] = dr["gGroup"];
                newRow["C1"] = dr["C1"];
                newRow["C2"] = dr["C2"];
                // C2, C4, C12, C15 and C34 are used as format strings whose {0} becomes this row's
                // own sheet row, dtb2.Rows.Count + 6 before the add. A value "=E{0}+F{0}" on dtb2
                // row 7 becomes =E13+F13. A null becomes an empty string, and other braces throw
                // FormatException.
                newRow["C2"] = string.Format(newRow["C2"].ToString(), dtb2.Rows.Count + 6);
                newRow["C3"] = dr["C3"];
                newRow["C4"] = dr["C4"];
                newRow["C4"] = string.Format(newRow["C4"].ToString(), dtb2.Rows.Count + 6);
                newRow["C5"] = dr["C5"];
                newRow["C6"] = dr["C6"];
                newRow["C7"] = dr["C7"];
                newRow["C8"] = dr["C8"];
                newRow["C9"] = dr["C9"];
                newRow["C10"] = dr["C10"];
                newRow["C11"] = dr["C11"];
                newRow["C12"] = dr["C12"];
                // C12 is formatted from the query row directly, which gives the same text as
                // formatting the value just copied.
                newRow["C12"] = string.Format(dr["C12"].ToString(), dtb2.Rows.Count + 6);
                newRow["C13"] = dr["C13"];
                newRow["C14"] = dr["C14"];
                newRow["C15"] = dr["C15"];
                newRow["C15"] = string.Format(newRow["C15"].ToString(), dtb2.Rows.Count + 6);
                newRow["C16"] = dr["C16"];
                newRow["C17"] = dr["C17"];
                newRow["C18"] = dr["C18"];
                newRow["C19"] = dr["C19"];
                newRow["C20"] = dr["C20"];
                newRow["C21"] = dr["C21"];
                newRow["C22"] = dr["C22"];
                newRow["C23"] = dr["C23"];
                newRow["C24"] = dr["C24"];
                newRow["C25"] = dr["C25"];
                newRow["C26"] = dr["C26"];
                newRow["C27"] = dr["C27"];
                newRow["C28"] = dr["C28"];
                newRow["C29"] = dr["C29"];
                newRow["C30"] = dr["C30"];
                newRow["C31"] = dr["C31"];
                newRow["C32"] = dr["C32"];
                newRow["C33"] = dr["C33"];
                newRow["C34"] = dr["C34"];
                newRow["C34"] = string.Format(newRow["C34"].ToString(), dtb2.Rows.Count + 6);
                dtb2.Rows.Add(newRow);
            }
            // The array has one extra row for the grand-total line, and after the copy loop, row
            // equals dtb2.Rows.Count, the index of that extra row.
            object[,] values = new object[dtb2.Rows.Count + 1, dtb2.Columns.Count];
            int row;
            for (row = 0; row < dtb2.Rows.Count; row++)
            {
                for (int j = 0; j < dtb2.Columns.Count; j++)
                {
                    values[row, j] = dtb2.Rows[row][j];
                }
            }

            // The data fill rows 6 to Count + 5, so the grand total lands on Count + 6; with 20
            // dtb2 rows that is row 26. totalColumn is the bottom-right corner of the write, in
            // the column named for the column count.
            int rownum = dtb2.Rows.Count + 6;
            string colName = Global.GetColumnName(dtb2.Columns.Count);
            string totalColumn = colName + rownum;

            // Column A of the total row gets the dtb2 row count plus one, and column B gets the
            // caption.
            values[row, 0] = row + 1;
            values[row, 1] = "Бүгд: ";
            // These first totals sum every row from 6 down, subtotal and detail rows alike; every
            // one of them, C through AJ, is replaced below by a sum over the subtotal rows only.
            for (int j = 2; j < dtb2.Columns.Count; j++)
            {
                values[row, j] = "=SUM(" + Global.GetColumnName(j + 1) + "6:" + Global.GetColumnName(j + 1) + (dtb2.Rows.Count + 5) + ")";
            }

            // A single Value2 assignment writes the whole block from A6, and Excel takes strings
            // beginning with = as formulas.
            worksheet.Range["A6:" + totalColumn].Value2 = values;
            worksheet.Range[string.Format("B6:B{0}", rownum)].VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;
            worksheet.Range[string.Format("B6:B{0}", rownum)].HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft;
            // formula collects the subtotal rows' cells in column AJ. It is seeded with row 6
            // because dtb2 row 0 is always a subtotal row, which is why j = 0 is skipped when
            // appending.
            string formula = "=SUM(AJ6";
            for (int j = 0; j < dtb2.Rows.Count; j++)
            {
                // A row whose gGroup gives an empty string is treated as a subtotal row, and
                // DBNull gives an empty string too; such rows get A:B merged and the whole row set
                // bold.
                if (dtb2.Rows[j]["gGroup"].ToString() == string.Empty)
                {
                    string s = string.Format("A{0}:B{0}", j + 6);
                    worksheet.Range[s].Merge();
                    s = string.Format("A{0}:AJ{0}", j + 6);
                    worksheet.Range[s].Font.Bold = true;
                    if (j > 0)
                    {
                        formula += string.Format(", AJ{0}", j + 6);
                    }
                }
            }
            formula += ")";
            // AJ is swapped for a placeholder so one template serves every column: with subtotals
            // on rows 6 and 10, =SUM(AJ6, AJ10) becomes =SUM({0}6, {0}10), then =SUM(C6, C10) for
            // column C.
            formula = formula.Replace("AJ", "{0}");
            // Columns 3 to Columns.Count are C through AJ, and each of their total cells on rownum
            // is overwritten with its subtotal-only sum.
            for (int j = 3; j <= dtb2.Columns.Count; j++)
            {
                worksheet.Range[Global.GetColumnName(j) + rownum].set_Value(Type.Missing, string.Format(formula, Global.GetColumnName(j)));
            }

            // The second AutoFit now includes the data; column B is then fixed at 30 so long group
            // names wrap instead of widening it.
            worksheet.Columns.AutoFit();
            worksheet.Range["B1"].ColumnWidth = 30;

            worksheet.Range["A1:B" + rownum].WrapText = true;
            worksheet.Range["B6:" + totalColumn].NumberFormat = "General";
            // Thin borders are drawn over the data and total rows, continuing the grid drawn
            // around the header.
            worksheet.Range["A6:" + totalColumn].Borders.Weight = Microsoft.Office.Interop.Excel.XlBorderWeight.xlThin;

            // The data text is one size smaller than the header, and the AJ total column and the
            // grand-total row are bolded on top of the bold subtotal rows.
            worksheet.Range["B6:" + totalColumn].Font.Size = 8;
            worksheet.Range["AJ6:AJ" + rownum].Font.Bold = true;
            worksheet.Range[string.Format("A{0}:AJ{0}", rownum)].Font.Bold = true;

            // FreezePanes splits at the selected cell, so selecting C6 first keeps rows 1 to 5 and
            // columns A and B in view while scrolling.
            worksheet.Range["C6"].Select();
            workbook.Windows[1].FreezePanes = true;
        }
    }
}
