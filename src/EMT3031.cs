/*
 * Builds a new-cancer incidence report in Excel for a registration date range, with counts by sex,
 * five-year age band and stage. The form receives the dates, a TNM-or-clinical flag, a place code
 * and a layout type, and its Load handler does all the work. It fills one of four SQL templates
 * written in the Access dialect (IIF, DateDiff, #date# literals), then hands the SQL to the
 * matching report method. That method starts Excel, draws a five-row header and reads the rows. It
 * puts a subtotal row before each parent group's rows and writes everything from row 6, with
 * formulas for row totals, group subtotals and a grand total.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace SmartCancerWindows.Forms.CrystalForms
{
    /// <summary>
    /// Holds the report parameters passed to the constructor and the Excel objects of the report it
    /// builds. The two report methods follow the same steps and differ in their stage columns. The
    /// TNM one has five stages plus a total and ends at column AR. The clinical one has four stages
    /// plus a total and ends at AQ.
    /// </summary>
    public class EMT3031 : Form
    {
        /// <summary>
        /// The Excel instance that the chosen report starts; none is started with the form.
        /// </summary>
        private Excel.Application xl;
        /// <summary>
        /// The sheet every cell, range and formatting call writes to. Each report method sets it to
        /// the active sheet of wkb right after creating the workbook, so nothing may touch it
        /// before that point.
        /// </summary>
        private Excel._Worksheet ws;
        /// <summary>
        /// The workbook added to xl by the report method. Only its active sheet is filled, and
        /// nothing here saves it, so the report exists only in the open Excel window until the user
        /// saves it.
        /// </summary>
        private Excel._Workbook wkb;

        /*
         * TNM ангиллаар дор харгалзах query
         */
        private string queryNasology = "SELECT pID, grp.gID AS gID, cntParent, pGroup, gGroup, '' AS All1, C4,C5,C6,C7,C8,C9,C10,C11,C12,C13,C14,C15,C16,C17,C18,C19,C20,C21,C22,C23,C24,C25,C26,C27,C28,C29,C30,C31,C32,C33,C34,C35,C36,C37,C38,C39,C40,C41,C42,C43,C44 FROM (SELECT p.ID AS pID, g.ID AS gID, cnt.cntParent, p.GroupName AS pGroup, g.GroupName AS gGroup FROM (IcdGroup1 g INNER JOIN ParentGroup p ON p.ID = g.ParentID) INNER JOIN (SELECT ParentID, COUNT(*) AS cntParent FROM IcdGroup1 GROUP BY ParentID) AS cnt ON cnt.ParentID = p.ID WHERE p.ID<>10) grp LEFT JOIN (SELECT gID, '=SUM(E{0}:F{0})' AS C4, SUM(IIF(Gender = '1',1,0)) AS C5, SUM(IIF(Gender = '2',1,0)) AS C6, SUM(IIF(age BETWEEN 0 AND 4 AND Gender = '1',1,0)) AS C7, SUM(IIF(age BETWEEN 0 AND 4 AND Gender = '2',1,0)) AS C8, SUM(IIF(age BETWEEN 5 AND 9 AND Gender = '1',1,0)) AS C9, SUM(IIF(age BETWEEN 5 AND 9 AND Gender = '2',1,0)) AS C10, SUM(IIF(age BETWEEN 10 AND 14 AND Gender = '1',1,0)) AS C11, SUM(IIF(age BETWEEN 10 AND 14 AND Gender = '2',1,0)) AS C12, SUM(IIF(age BETWEEN 15 AND 19 AND Gender = '1',1,0)) AS C13, SUM(IIF(age BETWEEN 15 AND 19 AND Gender = '2',1,0)) AS C14, SUM(IIF(age BETWEEN 20 AND 24 AND Gender = '1',1,0)) AS C15, SUM(IIF(age BETWEEN 20 AND 24 AND Gender = '2',1,0)) AS C16, SUM(IIF(age BETWEEN 25 AND 29 AND Gender = '1',1,0)) AS C17, SUM(IIF(age BETWEEN 25 AND 29 AND Gender = '2',1,0)) AS C18, SUM(IIF(age BETWEEN 30 AND 34 AND Gender = '1',1,0)) AS C19, SUM(IIF(age BETWEEN 30 AND 34 AND Gender = '2',1,0)) AS C20, SUM(IIF(age BETWEEN 35 AND 39 AND Gender = '1',1,0)) AS C21, SUM(IIF(age BETWEEN 35 AND 39 AND Gender = '2',1,0)) AS C22, SUM(IIF(age BETWEEN 40 AND 44 AND Gender = '1',1,0)) AS C23, SUM(IIF(age BETWEEN 40 AND 44 AND Gender = '2',1,0)) AS C24, SUM(IIF(age BETWEEN 45 AND 49 AND Gender = '1',1,0)) AS C25, SUM(IIF(age BETWEEN 45 AND 49 AND Gender = '2',1,0)) AS C26, SUM(IIF(age BETWEEN 50 AND 54 AND Gender = '1',1,0)) AS C27, SUM(IIF(age BETWEEN 50 AND 54 AND Gender = '2',1,0)) AS C28, SUM(IIF(age BETWEEN 55 AND 59 AND Gender = '1',1,0)) AS C29, SUM(IIF(age BETWEEN 55 AND 59 AND Gender = '2',1,0)) AS C30, SUM(IIF(age BETWEEN 60 AND 64 AND Gender = '1',1,0)) AS C31, SUM(IIF(age BETWEEN 60 AND 64 AND Gender = '2',1,0)) AS C32, SUM(IIF(age BETWEEN 65 AND 69 AND Gender = '1',1,0)) AS C33, SUM(IIF(age BETWEEN 65 AND 69 AND Gender = '2',1,0)) AS C34, SUM(IIF(age BETWEEN 70 AND 74 AND Gender = '1',1,0)) AS C35, SUM(IIF(age BETWEEN 70 AND 74 AND Gender = '2',1,0)) AS C36, SUM(IIF(age >=75 AND Gender = '1',1,0)) AS C37, SUM(IIF(age >=75 AND Gender = '2',1,0)) AS C38, SUM(IIF(T = 'is',1,0)) AS C39, SUM(IIF(T='1',1,0)) AS C40, SUM(IIF(T='2',1,0)) AS C41, SUM(IIF(T='3',1,0)) AS C42, SUM(IIF(T='4',1,0)) AS C43, '=SUM(AM{0}:AQ{0})' AS C44  FROM (SELECT p.ID AS pID, g.ID AS gID, DateDiff(\"yyyy\", [Birthdate], Now())+ Int( Format(now(), \"mmdd\") < Format( [Birthdate], \"mmdd\") ) AS age, a.AddrAimag, a.T, a.Gender FROM ((((ParentGroup p LEFT JOIN IcdGroup1 g ON p.ID = g.ParentID) LEFT JOIN Morphology m ON m.GroupID = g.ID) LEFT JOIN AM5 a ON a.ICDCode = m.Code) LEFT JOIN Aimag a1 ON a1.Code = a.AddrAimag) WHERE a.isAM5 = TRUE AND g.ParentID<>10 {1} AND a.MedeelsenOgnoo BETWEEN #{2}# AND #{3}# ORDER BY p.ID) tbl GROUP BY gID) tbl ON tbl.gID = grp.gID ORDER BY pID, gID"; // 1-д section буюу query төгсгөл, 2-д sDate, 3-д eDate

        /*
         * Emnelzui angilliin query
         */
        private string queryNasology1 = "SELECT pID, grp.gID AS gID, cntParent, pGroup, gGroup, '' AS All1, C4,C5,C6,C7,C8,C9,C10,C11,C12,C13,C14,C15,C16,C17,C18,C19,C20,C21,C22,C23,C24,C25,C26,C27,C28,C29,C30,C31,C32,C33,C34,C35,C36,C37,C38,C39,C40,C41,C42,C43 FROM (SELECT p.ID AS pID, g.ID AS gID, cnt.cntParent, p.GroupName AS pGroup, g.GroupName AS gGroup FROM (IcdGroup1 g INNER JOIN ParentGroup p ON p.ID = g.ParentID) INNER JOIN (SELECT ParentID, COUNT(*) AS cntParent FROM IcdGroup1 GROUP BY ParentID) AS cnt ON cnt.ParentID = p.ID WHERE g.ParentID = 10) grp LEFT JOIN (SELECT gID, '=SUM(E{0}:F{0})' AS C4, SUM(IIF(Gender = '1',1,0)) AS C5, SUM(IIF(Gender = '2',1,0)) AS C6, SUM(IIF(age BETWEEN 0 AND 4 AND Gender = '1',1,0)) AS C7, SUM(IIF(age BETWEEN 0 AND 4 AND Gender = '2',1,0)) AS C8, SUM(IIF(age BETWEEN 5 AND 9 AND Gender = '1',1,0)) AS C9, SUM(IIF(age BETWEEN 5 AND 9 AND Gender = '2',1,0)) AS C10, SUM(IIF(age BETWEEN 10 AND 14 AND Gender = '1',1,0)) AS C11, SUM(IIF(age BETWEEN 10 AND 14 AND Gender = '2',1,0)) AS C12, SUM(IIF(age BETWEEN 15 AND 19 AND Gender = '1',1,0)) AS C13, SUM(IIF(age BETWEEN 15 AND 19 AND Gender = '2',1,0)) AS C14, SUM(IIF(age BETWEEN 20 AND 24 AND Gender = '1',1,0)) AS C15, SUM(IIF(age BETWEEN 20 AND 24 AND Gender = '2',1,0)) AS C16, SUM(IIF(age BETWEEN 25 AND 29 AND Gender = '1',1,0)) AS C17, SUM(IIF(age BETWEEN 25 AND 29 AND Gender = '2',1,0)) AS C18, SUM(IIF(age BETWEEN 30 AND 34 AND Gender = '1',1,0)) AS C19, SUM(IIF(age BETWEEN 30 AND 34 AND Gender = '2',1,0)) AS C20, SUM(IIF(age BETWEEN 35 AND 39 AND Gender = '1',1,0)) AS C21, SUM(IIF(age BETWEEN 35 AND 39 AND Gender = '2',1,0)) AS C22, SUM(IIF(age BETWEEN 40 AND 44 AND Gender = '1',1,0)) AS C23, SUM(IIF(age BETWEEN 40 AND 44 AND Gender = '2',1,0)) AS C24, SUM(IIF(age BETWEEN 45 AND 49 AND Gender = '1',1,0)) AS C25, SUM(IIF(age BETWEEN 45 AND 49 AND Gender = '2',1,0)) AS C26, SUM(IIF(age BETWEEN 50 AND 54 AND Gender = '1',1,0)) AS C27, SUM(IIF(age BETWEEN 50 AND 54 AND Gender = '2',1,0)) AS C28, SUM(IIF(age BETWEEN 55 AND 59 AND Gender = '1',1,0)) AS C29, SUM(IIF(age BETWEEN 55 AND 59 AND Gender = '2',1,0)) AS C30, SUM(IIF(age BETWEEN 60 AND 64 AND Gender = '1',1,0)) AS C31, SUM(IIF(age BETWEEN 60 AND 64 AND Gender = '2',1,0)) AS C32, SUM(IIF(age BETWEEN 65 AND 69 AND Gender = '1',1,0)) AS C33, SUM(IIF(age BETWEEN 65 AND 69 AND Gender = '2',1,0)) AS C34, SUM(IIF(age BETWEEN 70 AND 74 AND Gender = '1',1,0)) AS C35, SUM(IIF(age BETWEEN 70 AND 74 AND Gender = '2',1,0)) AS C36, SUM(IIF(age >=75 AND Gender = '1',1,0)) AS C37, SUM(IIF(age >=75 AND Gender = '2',1,0)) AS C38, SUM(IIF(T='1',1,0)) AS C39, SUM(IIF(T='2',1,0)) AS C40, SUM(IIF(T='3',1,0)) AS C41, SUM(IIF(T='4',1,0)) AS C42, '=SUM(AM{0}:AP{0})' AS C43  FROM (SELECT p.ID AS pID, g.ID AS gID, DateDiff(\"yyyy\", [Birthdate], Now())+ Int( Format(now(), \"mmdd\") < Format( [Birthdate], \"mmdd\") ) AS age, a.AddrAimag, a.EmnelzuinUeShatID AS T, a.Gender FROM ((((ParentGroup p LEFT JOIN IcdGroup1 g ON p.ID = g.ParentID) LEFT JOIN Morphology m ON m.GroupID = g.ID) LEFT JOIN AM5 a ON a.ICDCode = m.Code) LEFT JOIN Aimag a1 ON a1.Code = a.AddrAimag) WHERE a.isAM5 = TRUE AND g.ParentID=10 {1} AND a.MedeelsenOgnoo BETWEEN #{2}# AND #{3}# ORDER BY p.ID) tbl GROUP BY gID) tbl ON tbl.gID = grp.gID ORDER BY pID, gID"; // 1-д section буюу query төгсгөл, 2-д sDate, 3-д eDate

        /*
         * TNM ангиллаар аймгаар
         */
        private string queryAimag = "SELECT pID, grp.gID AS gID, cntParent, pGroup, gGroup, '' AS All1, C4,C5,C6,C7,C8,C9,C10,C11,C12,C13,C14,C15,C16,C17,C18,C19,C20,C21,C22,C23,C24,C25,C26,C27,C28,C29,C30,C31,C32,C33,C34,C35,C36,C37,C38,C39,C40,C41,C42,C43,C44 FROM (SELECT z.ID AS pID, a.Code AS gID, cnt.cntParent, z.[ZoneName] AS pGroup, a.AimagNer AS gGroup FROM (Aimag a INNER JOIN [Zone] z ON z.ID = a.[ZoneID]) INNER JOIN (SELECT [ZoneID], COUNT(*) AS cntParent FROM Aimag GROUP BY ZoneID) AS cnt ON cnt.[ZoneID] = z.ID) grp LEFT JOIN (SELECT gID, '=SUM(E{0}:F{0})' AS C4, SUM(IIF(Gender = '1',1,0)) AS C5, SUM(IIF(Gender = '2',1,0)) AS C6, SUM(IIF(age BETWEEN 0 AND 4 AND Gender = '1',1,0)) AS C7, SUM(IIF(age BETWEEN 0 AND 4 AND Gender = '2',1,0)) AS C8, SUM(IIF(age BETWEEN 5 AND 9 AND Gender = '1',1,0)) AS C9, SUM(IIF(age BETWEEN 5 AND 9 AND Gender = '2',1,0)) AS C10, SUM(IIF(age BETWEEN 10 AND 14 AND Gender = '1',1,0)) AS C11, SUM(IIF(age BETWEEN 10 AND 14 AND Gender = '2',1,0)) AS C12, SUM(IIF(age BETWEEN 15 AND 19 AND Gender = '1',1,0)) AS C13, SUM(IIF(age BETWEEN 15 AND 19 AND Gender = '2',1,0)) AS C14, SUM(IIF(age BETWEEN 20 AND 24 AND Gender = '1',1,0)) AS C15, SUM(IIF(age BETWEEN 20 AND 24 AND Gender = '2',1,0)) AS C16, SUM(IIF(age BETWEEN 25 AND 29 AND Gender = '1',1,0)) AS C17, SUM(IIF(age BETWEEN 25 AND 29 AND Gender = '2',1,0)) AS C18, SUM(IIF(age BETWEEN 30 AND 34 AND Gender = '1',1,0)) AS C19, SUM(IIF(age BETWEEN 30 AND 34 AND Gender = '2',1,0)) AS C20, SUM(IIF(age BETWEEN 35 AND 39 AND Gender = '1',1,0)) AS C21, SUM(IIF(age BETWEEN 35 AND 39 AND Gender = '2',1,0)) AS C22, SUM(IIF(age BETWEEN 40 AND 44 AND Gender = '1',1,0)) AS C23, SUM(IIF(age BETWEEN 40 AND 44 AND Gender = '2',1,0)) AS C24, SUM(IIF(age BETWEEN 45 AND 49 AND Gender = '1',1,0)) AS C25, SUM(IIF(age BETWEEN 45 AND 49 AND Gender = '2',1,0)) AS C26, SUM(IIF(age BETWEEN 50 AND 54 AND Gender = '1',1,0)) AS C27, SUM(IIF(age BETWEEN 50 AND 54 AND Gender = '2',1,0)) AS C28, SUM(IIF(age BETWEEN 55 AND 59 AND Gender = '1',1,0)) AS C29, SUM(IIF(age BETWEEN 55 AND 59 AND Gender = '2',1,0)) AS C30, SUM(IIF(age BETWEEN 60 AND 64 AND Gender = '1',1,0)) AS C31, SUM(IIF(age BETWEEN 60 AND 64 AND Gender = '2',1,0)) AS C32, SUM(IIF(age BETWEEN 65 AND 69 AND Gender = '1',1,0)) AS C33, SUM(IIF(age BETWEEN 65 AND 69 AND Gender = '2',1,0)) AS C34, SUM(IIF(age BETWEEN 70 AND 74 AND Gender = '1',1,0)) AS C35, SUM(IIF(age BETWEEN 70 AND 74 AND Gender = '2',1,0)) AS C36, SUM(IIF(age >=75 AND Gender = '1',1,0)) AS C37, SUM(IIF(age >=75 AND Gender = '2',1,0)) AS C38, SUM(IIF(T = 'is',1,0)) AS C39, SUM(IIF(T='1',1,0)) AS C40, SUM(IIF(T='2',1,0)) AS C41, SUM(IIF(T='3',1,0)) AS C42, SUM(IIF(T='4',1,0)) AS C43, '=SUM(AM{0}:AQ{0})' AS C44  FROM (SELECT IIF(a.AddrAimag = '20',a.AddrAimag+'.'+a.AddrSum,a.AddrAimag) AS gID, DateDiff(\"yyyy\", [Birthdate], Now())+ Int( Format(now(), \"mmdd\") < Format( [Birthdate], \"mmdd\") ) AS age, a.MedeelsenOgnoo, a.AddrAimag, a.T, a.Gender FROM (AM5 a  LEFT JOIN Morphology m ON a.ICDCode = m.Code) LEFT JOIN IcdGroup1 g ON g.ID = m.GroupID WHERE a.isAM5 = TRUE AND g.ParentID<>10 AND DATEVALUE(a.MedeelsenOgnoo) BETWEEN #{1}# AND #{2}#) GROUP BY gID) tbl ON tbl.gID = grp.gID ORDER BY pID, gGroup";

        /*
         * Эмнэлзүйн ангиллаар аймагаар
         */
        private string queryAimag1 = "SELECT pID, grp.gID AS gID, cntParent, pGroup, gGroup, '' AS All1, C4,C5,C6,C7,C8,C9,C10,C11,C12,C13,C14,C15,C16,C17,C18,C19,C20,C21,C22,C23,C24,C25,C26,C27,C28,C29,C30,C31,C32,C33,C34,C35,C36,C37,C38,C39,C40,C41,C42,C43 FROM (SELECT z.ID AS pID, a.Code AS gID, cnt.cntParent, z.[ZoneName] AS pGroup, a.AimagNer AS gGroup FROM (Aimag a INNER JOIN [Zone] z ON z.ID = a.[ZoneID]) INNER JOIN (SELECT [ZoneID], COUNT(*) AS cntParent FROM Aimag GROUP BY ZoneID) AS cnt ON cnt.[ZoneID] = z.ID) grp LEFT JOIN (SELECT gID, '=SUM(E{0}:F{0})' AS C4, SUM(IIF(Gender = '1',1,0)) AS C5, SUM(IIF(Gender = '2',1,0)) AS C6, SUM(IIF(age BETWEEN 0 AND 4 AND Gender = '1',1,0)) AS C7, SUM(IIF(age BETWEEN 0 AND 4 AND Gender = '2',1,0)) AS C8, SUM(IIF(age BETWEEN 5 AND 9 AND Gender = '1',1,0)) AS C9, SUM(IIF(age BETWEEN 5 AND 9 AND Gender = '2',1,0)) AS C10, SUM(IIF(age BETWEEN 10 AND 14 AND Gender = '1',1,0)) AS C11, SUM(IIF(age BETWEEN 10 AND 14 AND Gender = '2',1,0)) AS C12, SUM(IIF(age BETWEEN 15 AND 19 AND Gender = '1',1,0)) AS C13, SUM(IIF(age BETWEEN 15 AND 19 AND Gender = '2',1,0)) AS C14, SUM(IIF(age BETWEEN 20 AND 24 AND Gender = '1',1,0)) AS C15, SUM(IIF(age BETWEEN 20 AND 24 AND Gender = '2',1,0)) AS C16, SUM(IIF(age BETWEEN 25 AND 29 AND Gender = '1',1,0)) AS C17, SUM(IIF(age BETWEEN 25 AND 29 AND Gender = '2',1,0)) AS C18, SUM(IIF(age BETWEEN 30 AND 34 AND Gender = '1',1,0)) AS C19, SUM(IIF(age BETWEEN 30 AND 34 AND Gender = '2',1,0)) AS C20, SUM(IIF(age BETWEEN 35 AND 39 AND Gender = '1',1,0)) AS C21, SUM(IIF(age BETWEEN 35 AND 39 AND Gender = '2',1,0)) AS C22, SUM(IIF(age BETWEEN 40 AND 44 AND Gender = '1',1,0)) AS C23, SUM(IIF(age BETWEEN 40 AND 44 AND Gender = '2',1,0)) AS C24, SUM(IIF(age BETWEEN 45 AND 49 AND Gender = '1',1,0)) AS C25, SUM(IIF(age BETWEEN 45 AND 49 AND Gender = '2',1,0)) AS C26, SUM(IIF(age BETWEEN 50 AND 54 AND Gender = '1',1,0)) AS C27, SUM(IIF(age BETWEEN 50 AND 54 AND Gender = '2',1,0)) AS C28, SUM(IIF(age BETWEEN 55 AND 59 AND Gender = '1',1,0)) AS C29, SUM(IIF(age BETWEEN 55 AND 59 AND Gender = '2',1,0)) AS C30, SUM(IIF(age BETWEEN 60 AND 64 AND Gender = '1',1,0)) AS C31, SUM(IIF(age BETWEEN 60 AND 64 AND Gender = '2',1,0)) AS C32, SUM(IIF(age BETWEEN 65 AND 69 AND Gender = '1',1,0)) AS C33, SUM(IIF(age BETWEEN 65 AND 69 AND Gender = '2',1,0)) AS C34, SUM(IIF(age BETWEEN 70 AND 74 AND Gender = '1',1,0)) AS C35, SUM(IIF(age BETWEEN 70 AND 74 AND Gender = '2',1,0)) AS C36, SUM(IIF(age >=75 AND Gender = '1',1,0)) AS C37, SUM(IIF(age >=75 AND Gender = '2',1,0)) AS C38, SUM(IIF(T='1',1,0)) AS C39, SUM(IIF(T='2',1,0)) AS C40, SUM(IIF(T='3',1,0)) AS C41, SUM(IIF(T='4',1,0)) AS C42, '=SUM(AM{0}:AP{0})' AS C43  FROM (SELECT IIF(a.AddrAimag = '20',a.AddrAimag+'.'+a.AddrSum,a.AddrAimag) AS gID, DateDiff(\"yyyy\", [Birthdate], Now())+ Int( Format(now(), \"mmdd\") < Format( [Birthdate], \"mmdd\") ) AS age, a.AddrAimag, a.EmnelzuinUeShatID AS T, a.Gender FROM (AM5 a LEFT JOIN Morphology m ON a.ICDCode = m.Code) LEFT JOIN IcdGroup1 g ON g.ID = m.GroupID WHERE a.isAM5 = TRUE AND g.ParentID=10 AND DATEVALUE(a.MedeelsenOgnoo) BETWEEN #{1}# AND #{2}#  ) GROUP BY gID) tbl ON tbl.gID = grp.gID ORDER BY pID, gGroup";
        /// <summary>
        /// First day of the range. The Load handler formats it as yyyy-MM-dd into a #...# date
        /// literal, and the BETWEEN in the query includes both ends. The per-group templates
        /// compare MedeelsenOgnoo directly, while the per-aimag ones compare
        /// DATEVALUE(MedeelsenOgnoo).
        /// </summary>
        private DateTime begin;
        /// <summary>
        /// Last day of the range, formatted the same way as begin and placed in the final
        /// placeholder of whichever template is chosen.
        /// </summary>
        private DateTime end;
        /// <summary>
        /// True selects the TNM templates and GetSummaryReport; false selects the clinical
        /// templates and GetSummaryReport1. The two paths produce sheets with different column
        /// counts (44 versus 43).
        /// </summary>
        private bool isTNM;
        /// <summary>
        /// Place filter used only by the per-group layout. The value "0" means no filter. A value
        /// containing a dot is matched against AddrAimag and AddrSum joined by a dot, and any other
        /// value against AddrAimag alone. The per-aimag templates never read it.
        /// </summary>
        private string aimag = "";
        /// <summary>
        /// Layout selector. Exactly "Аймгаар" picks the per-aimag templates, grouped by zone with
        /// one row per aimag. Any other value, null included, picks the per-diagnosis-group
        /// templates.
        /// </summary>
        private string type;

        /// <summary>
        /// Designer component container. Dispose releases it only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Label whose fixed text, set in InitializeComponent, is shown on the small form once Load
        /// has finished.
        /// </summary>
        private Label label1;
        /// <summary>
        /// Button wired to button1_Click; its only effect is closing the form.
        /// </summary>
        private Button button1;

        /// <summary>
        /// Хүйс насны бүлэг, үе шатаар харгалздаг report
        /// </summary>
        /// <param name="begin">эхлэх огноо</param>
        /// <param name="end">дуусах огноо</param>
        /// <param name="isTNM">дор харгалзац эсэх</param>
        /// <param name="aimag">аймгийн код</param>
        /// <param name="type">тайлангийн төрөл</param>
        public EMT3031(DateTime begin, DateTime end, bool isTNM, string aimag, string type)
        {
            // InitializeComponent runs first and attaches EMT3031_Load to the Load event. The
            // fields stored next are read only inside that handler, which runs when the form is
            // first shown, after this constructor has returned.
            InitializeComponent();
            this.end = end;
            this.begin = begin;
            this.isTNM = isTNM;
            // Stored as given. The per-group branch of the Load handler compares it with "0" and
            // calls Contains on it, so a null value there raises an exception inside the handler's
            // try block and ends as a message box.
            this.aimag = aimag;
            this.type = type;
        }

        /// <summary>
        /// Load event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EMT3031_Load(object sender, EventArgs e)
        {
            // Any failure ends up here and is shown as a message box with the exception text:
            // template filling, the database read, or Excel automation. The form still opens
            // afterwards.
            try
            {
                string query = ""; // боловсруулах query буцаж өгөх хувьсагч
                // The flag chooses both the template family and the report method. Each query must
                // go to the method whose column layout matches it, because the TNM query returns
                // C4..C44 and the clinical one C4..C43.
                if (isTNM)
                {
                    // Argument 0 is the literal text "{0}", so every {0} in the template survives
                    // this call. Each one is filled later, per row, with the sheet row number; for
                    // example "=SUM(E{0}:F{0})" becomes "=SUM(E7:F7)" on row 7. The per-aimag
                    // template takes only the two dates, at {1} and {2}.
                    if(type == "Аймгаар") query = string.Format(queryAimag, "{0}", begin.ToString("yyyy-MM-dd"), end.ToString("yyyy-MM-dd"));
                    else
                    {
                        // Extra WHERE condition spliced into placeholder {1} of the per-group
                        // template. It stays empty when no place is chosen, which leaves the
                        // condition list unchanged.
                        string section = string.Empty;
                        if (aimag != "0")
                        {
                            // Single quotes inside the code are doubled so the value stays one SQL
                            // string literal. For an input of "11.02" the section reads AND
                            // a.AddrAimag+'.'+a.AddrSum = '11.02'; for "11" it reads AND
                            // a.AddrAimag = '11'.
                            if (aimag.Contains(".")) section = String.Format("AND a.AddrAimag+'.'+a.AddrSum = '{0}'", aimag.Replace("'", "''"));
                            else section = String.Format("AND a.AddrAimag = '{0}'", aimag.Replace("'", "''"));
                        }
                        // Fills the per-group template: {0} stays for the row number, {1} takes
                        // the place condition, and {2} and {3} take the start and end dates.
                        query = string.Format(queryNasology, "{0}", section, begin.ToString("yyyy-MM-dd"), end.ToString("yyyy-MM-dd"));
                    }
                    // The label "Өвчний нэршил" becomes the heading of column B in cell B2. The
                    // per-aimag layout passes the same label even though its rows are places.
                    GetSummaryReport("Өвчний нэршил", query);
                }
                else
                { 
                    // Clinical counterpart of the TNM branch, with the same placeholders. Its
                    // templates read the stage from EmnelzuinUeShatID, have no 'is' stage column,
                    // and keep only diagnosis groups whose parent ID is 10, the parent the TNM
                    // templates exclude.
                    if(type == "Аймгаар") query = string.Format(queryAimag1, "{0}", begin.ToString("yyyy-MM-dd"), end.ToString("yyyy-MM-dd"));
                    else
                    {
                        string section = string.Empty;
                        if (aimag != "0")
                        {
                            // Same quoting and dot rule as the TNM branch. The two blocks must
                            // change together if both report kinds are to filter places the same
                            // way.
                            if (aimag.Contains(".")) section = String.Format("AND a.AddrAimag+'.'+a.AddrSum = '{0}'", aimag.Replace("'", "''"));
                            else section = String.Format("AND a.AddrAimag = '{0}'", aimag.Replace("'", "''"));
                        }
                        // queryNasology1 yields one count column fewer than queryNasology
                        // (C4..C43). GetSummaryReport1 relies on that and never reads C44.
                        query = string.Format(queryNasology1, "{0}", section, begin.ToString("yyyy-MM-dd"), end.ToString("yyyy-MM-dd"));
                    }
                    // Runs the clinical layout with the same label in B2.
                    GetSummaryReport1("Өвчний нэршил", query);
                }
            }
            catch (Exception ex)
            {
                // Only the message is shown. If the failure happens after the report method has
                // made Excel visible, that window stays open with whatever had been written so
                // far.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// TNM ангиллаар дор харгалзан шинээр бүртгэгдсэн хорт хавдрын өвчлөлийн тайлан үүсгэнэ.
        /// </summary>
        private void GetSummaryReport(string sumType, string query)
        {
            // The report starts its own Excel instance. With Visible and
            // UserControl set to true, the workbook stays open with the user after this method
            // returns. Nothing here saves or quits it.
            xl = new Excel.Application();
            // Excel is kept hidden while the workbook is created and made visible right after.
            // Every later header, data and formatting write therefore happens in a window the user
            // can already see.
            xl.Visible = false;
            // The workbook comes from Workbooks.Add with the string "WorkBook" as its template
            // argument. The report uses only the sheet that is active afterwards.
            wkb = xl.Workbooks.Add("WorkBook");
            ws = wkb.ActiveSheet;
            xl.Visible = true;
            xl.UserControl = true;
            // The report title goes in A1, and the merge below spreads it across A1:AN1.
            ws.get_Range("A1").Value = "ЭМТ-303.1 Шинээр бүртгэгдсэн хорт хавдрын өвчлөлийн тайлан /TNM ангилалаар/";
            ws.get_Range("A1:AN1").Merge();
            ws.get_Range("A1:AN1").HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
            ws.get_Range("A1:AN1").Font.Size = 14;
            ws.get_Range("A1:AN1").Font.Bold = true;

            // Row 2 holds the top-level headings: A the running number, B the label passed in, C
            // the registered total, and D the new-case block. G starts the age-and-sex block and
            // AM the stage block; merges below widen D over D:F, G over G:AL and AM over AM:AR.
            ws.Cells[2, 1] = "М/Д";
            ws.Cells[2, 2] = sumType;
            ws.Cells[2, 3] = "Бүртгэгдсэн өвчлөл бүгд";
            ws.Cells[2, 4] = "Шинээр бүртгэгдсэн хорт хавдар";
            ws.Cells[2, 7] = "Шинээр бүртгэгдсэн хорт хавдар нас, хүйсээр";
            ws.Cells[2, 39] = "TNM ангиллаар үе шат";

            // Row 3 labels the columns under each block. D is the total, E male and F female. Each
            // age band label sits on the first of its two columns (G, I, ... AK), because every
            // band spans a male and a female column. Stages 0 to IV take AM..AQ and their total
            // AR.
            ws.Cells[3, 4] = "Бүгд";
            ws.Cells[3, 5] = "Эр-1";
            ws.Cells[3, 6] = "Эм-2";
            ws.Cells[3, 7] = "0-4 нас";
            ws.Cells[3, 9] = "5-9 нас";
            ws.Cells[3, 11] = "10-14 нас";
            ws.Cells[3, 13] = "15-19 нас";
            ws.Cells[3, 15] = "20-24 нас";
            ws.Cells[3, 17] = "25-29 нас";
            ws.Cells[3, 19] = "30-34 нас";
            ws.Cells[3, 21] = "35-39 нас";
            ws.Cells[3, 23] = "40-44 нас";
            ws.Cells[3, 25] = "45-49 нас";
            ws.Cells[3, 27] = "50-54 нас";
            ws.Cells[3, 29] = "55-59 нас";
            ws.Cells[3, 31] = "60-64 нас";
            ws.Cells[3, 33] = "65-69 нас";
            ws.Cells[3, 35] = "70-74 нас";
            ws.Cells[3, 37] = "75< нас";
            ws.Cells[3, 39] = "0 үе";
            ws.Cells[3, 40] = "I үе";
            ws.Cells[3, 41] = "II үе";
            ws.Cells[3, 42] = "III үе";
            ws.Cells[3, 43] = "IV үе";
            ws.Cells[3, 44] = "Бүгд";

            // Row 4 marks the two columns of every age band with 1 and 2. These are the Gender
            // codes the query tests: the first column of each band counts Gender '1' and the
            // second counts Gender '2'.
            ws.Cells[4, 7] = "1";
            ws.Cells[4, 8] = "2";
            ws.Cells[4, 9] = "1";
            ws.Cells[4, 10] = "2";
            ws.Cells[4, 11] = "1";
            ws.Cells[4, 12] = "2";
            ws.Cells[4, 13] = "1";
            ws.Cells[4, 14] = "2";
            ws.Cells[4, 15] = "1";
            ws.Cells[4, 16] = "2";
            ws.Cells[4, 17] = "1";
            ws.Cells[4, 18] = "2";
            ws.Cells[4, 19] = "1";
            ws.Cells[4, 20] = "2";
            ws.Cells[4, 21] = "1";
            ws.Cells[4, 22] = "2";
            ws.Cells[4, 23] = "1";
            ws.Cells[4, 24] = "2";
            ws.Cells[4, 25] = "1";
            ws.Cells[4, 26] = "2";
            ws.Cells[4, 27] = "1";
            ws.Cells[4, 28] = "2";
            ws.Cells[4, 29] = "1";
            ws.Cells[4, 30] = "2";
            ws.Cells[4, 31] = "1";
            ws.Cells[4, 32] = "2";
            ws.Cells[4, 33] = "1";
            ws.Cells[4, 34] = "2";
            ws.Cells[4, 35] = "1";
            ws.Cells[4, 36] = "2";
            ws.Cells[4, 37] = "1";
            ws.Cells[4, 38] = "2";

            // Row 5 numbers the columns. B gets the letter A, and C through AR get 1 to 42, so
            // each number equals the column index minus two.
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

            //Бүх мэдээллийг 9-р фонттой болгох
            ws.Cells.Font.Size = 9;
            // The whole-sheet font change on the line above also shrank the title, so its size is
            // set back to 14 here. This line must stay after that change.
            ws.get_Range("A1:AN1").Font.Size = 14;

            // One array is reused for the merge, rotation, wrap and alignment lists. Each list is
            // a comma-separated string split into range addresses.
            string[] merge;

            // Header merges. A and the B..F labels span their header rows, and each age band label
            // spans its two columns. Each stage label spans rows 3 and 4, and the block titles
            // span their row-2 ranges. In every merged range only the top-left cell holds text, so
            // no heading is lost by merging.
            merge = "A2:A5, B2:B4, C2:C4, D2:F2, D3:D4, E3:E4, F3:F4, G2:AL2, G3:H3, I3:J3, K3:L3, M3:N3, O3:P3, Q3:R3, S3:T3, U3:V3, W3:X3, Y3:Z3, AA3:AB3, AC3:AD3, AE3:AF3, AG3:AH3, AI3:AJ3, AK3:AL3, AO3:AO4, AP3:AP4, AQ3:AQ4, AR3:AR4, AM3:AM4, AN3:AN4, AM2:AR2".Trim().Split(',');
            foreach (var range in merge)
                ws.get_Range(range).Merge();

            // Rotates the header cells of narrow columns by 90 degrees so long labels fit
            // vertically. This covers the number column, the totals, the sex columns, the age band
            // labels and the whole stage block.
            merge = "A2:A5, D3:D4, C2:C4, E3:E4, F3:F4, G3:AL3, AM3:AR4".Trim().Split(',');
            foreach (var range in merge)
                ws.get_Range(range).Orientation = 90;

            // Row 3 gets 20 points here and another 30 after the AutoFit below, which gives the
            // rotated labels room.
            ws.get_Range("A3:AR3").RowHeight += 20;

            ws.get_Range("D2:F2").Font.Size = 8;

            merge = "G3:AH3, AI3:AI4, C2:C4, D2:F2".Trim().Split(',');
            foreach (var range in merge)
                ws.get_Range(range).WrapText = true;

            // Centres every cell on the sheet. Later steps switch columns A and B of the data rows
            // back to left alignment.
            ws.Cells.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;

            merge = "B2:B4, A2:A5, G2:AR2, AM3:AR4, D3:F4".Trim().Split(',');
            foreach (var range in merge)
                ws.get_Range(range).VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

            // AutoFit sizes every column to its content. The fixed widths set after it replace the
            // result for B, C, D:F and G:L, so those lines must stay after this call.
            ws.Columns.AutoFit();

            // The name column is set to 30 and the registered-total column to 5. D:F only gain one
            // unit over their fitted width.
            ws.get_Range("B2:B4").ColumnWidth = 30;
            ws.get_Range("C2:C4").ColumnWidth = 5;
            ws.get_Range("D3:F3").ColumnWidth += 1;

            ws.get_Range("A3:AR3").RowHeight += 30;
            ws.get_Range("A2:AR2").RowHeight += 10;

            // Columns G to L take the fitted width of column U, so the first three age bands match
            // the width of the later ones.
            ws.get_Range("G4:L4").ColumnWidth = ws.get_Range("U4").ColumnWidth;

            // Thin borders around the whole five-row header, A2 to AR5.
            ws.get_Range("A2:AR5").Borders.Weight = Excel.XlBorderWeight.xlThin;
            
            // The filled query returns one row per child group, which is an ICD group or, in the
            // per-aimag layout, an aimag, ordered by parent. Groups with no matching cases still
            // appear with null counts, because the count subquery is LEFT JOINed to the full group
            // list.
            DataTable dt = Global.Connect.SelectTable(query);

            // dt2 is an empty copy of the result's columns. Dropping pID, pGroup and cntParent
            // leaves gID, gGroup, All1 and C4..C44: 44 columns that land in sheet columns A to AR
            // in this order. D therefore holds C4, E and F the sex counts, G..AL the age bands,
            // AM..AQ the stages and AR their total.
            DataTable dt2 = dt.Clone();
            dt2.Columns.Remove("pID");
            dt2.Columns.Remove("pGroup");
            dt2.Columns.Remove("cntParent");

            // Each value column is retyped to Object, which DataTable allows because dt2 has no
            // rows yet. The same column can then hold IDs or counts from the query, a parent name
            // in gID, and SUM formula text in the count columns.
            dt2.Columns["gID"].DataType = typeof(System.Object);
            dt2.Columns["C4"].DataType = typeof(System.Object);
            dt2.Columns["C5"].DataType = typeof(System.Object);
            dt2.Columns["C6"].DataType = typeof(System.Object);
            dt2.Columns["C7"].DataType = typeof(System.Object);
            dt2.Columns["C8"].DataType = typeof(System.Object);
            dt2.Columns["C9"].DataType = typeof(System.Object);
            dt2.Columns["C10"].DataType = typeof(System.Object);
            dt2.Columns["C11"].DataType = typeof(System.Object);
            dt2.Columns["C12"].DataType = typeof(System.Object);
            dt2.Columns["C13"].DataType = typeof(System.Object);
            dt2.Columns["C14"].DataType = typeof(System.Object);
            dt2.Columns["C15"].DataType = typeof(System.Object);
            dt2.Columns["C16"].DataType = typeof(System.Object);
            dt2.Columns["C17"].DataType = typeof(System.Object);
            dt2.Columns["C18"].DataType = typeof(System.Object);
            dt2.Columns["C19"].DataType = typeof(System.Object);
            dt2.Columns["C20"].DataType = typeof(System.Object);
            dt2.Columns["C21"].DataType = typeof(System.Object);
            dt2.Columns["C22"].DataType = typeof(System.Object);
            dt2.Columns["C23"].DataType = typeof(System.Object);
            dt2.Columns["C24"].DataType = typeof(System.Object);
            dt2.Columns["C25"].DataType = typeof(System.Object);
            dt2.Columns["C26"].DataType = typeof(System.Object);
            dt2.Columns["C27"].DataType = typeof(System.Object);
            dt2.Columns["C28"].DataType = typeof(System.Object);
            dt2.Columns["C29"].DataType = typeof(System.Object);
            dt2.Columns["C30"].DataType = typeof(System.Object);
            dt2.Columns["C31"].DataType = typeof(System.Object);
            dt2.Columns["C32"].DataType = typeof(System.Object);
            dt2.Columns["C33"].DataType = typeof(System.Object);
            dt2.Columns["C34"].DataType = typeof(System.Object);
            dt2.Columns["C35"].DataType = typeof(System.Object);
            dt2.Columns["C36"].DataType = typeof(System.Object);
            dt2.Columns["C37"].DataType = typeof(System.Object);
            dt2.Columns["C38"].DataType = typeof(System.Object);
            dt2.Columns["C39"].DataType = typeof(System.Object);
            dt2.Columns["C40"].DataType = typeof(System.Object);
            dt2.Columns["C41"].DataType = typeof(System.Object);
            dt2.Columns["C42"].DataType = typeof(System.Object);
            dt2.Columns["C43"].DataType = typeof(System.Object);
            dt2.Columns["C44"].DataType = typeof(System.Object);

            // The first parent's subtotal row is built before the loop. Convert.ToInt16 needs pID
            // and cntParent to fit a 16-bit integer. An empty result throws on Rows[0], and the
            // Load handler turns that into a message.
            int pID = Convert.ToInt16(dt.Rows[0]["pID"]);
            DataRow dr = dt.Rows[0];
            DataRow temp = dt2.NewRow();
            // A subtotal row carries the parent's name in gID (column A) and leaves gGroup empty.
            // That empty gGroup is how the formatting pass below recognises subtotal rows.
            temp["gID"] = dr["pGroup"];
            // This first subtotal lands on sheet row 6 and its children on rows 7 onward, so each
            // column sums rows 7 to cntParent+6. With cntParent 3 that gives =SUM(D7:D9).
            temp["C4"] = string.Format("=SUM(D7:D{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6);
            temp["C5"] = string.Format("=SUM(E7:E{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6);
            temp["C6"] = string.Format("=SUM(F7:F{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6);
            temp["C7"] = string.Format("=SUM(G7:G{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6);
            temp["C8"] = string.Format("=SUM(H7:H{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6);
            temp["C9"] = string.Format("=SUM(I7:I{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6);
            temp["C10"] = string.Format("=SUM(J7:J{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6);
            temp["C11"] = string.Format("=SUM(K7:K{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C12"] = string.Format("=SUM(L7:L{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C13"] = string.Format("=SUM(M7:M{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C14"] = string.Format("=SUM(N7:N{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C15"] = string.Format("=SUM(O7:O{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C16"] = string.Format("=SUM(P7:P{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C17"] = string.Format("=SUM(Q7:Q{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C18"] = string.Format("=SUM(R7:R{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C19"] = string.Format("=SUM(S7:S{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C20"] = string.Format("=SUM(T7:T{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C21"] = string.Format("=SUM(U7:U{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C22"] = string.Format("=SUM(V7:V{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C23"] = string.Format("=SUM(W7:W{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C24"] = string.Format("=SUM(X7:X{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C25"] = string.Format("=SUM(Y7:Y{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C26"] = string.Format("=SUM(Z7:Z{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C27"] = string.Format("=SUM(AA7:AA{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C28"] = string.Format("=SUM(AB7:AB{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C29"] = string.Format("=SUM(AC7:AC{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C30"] = string.Format("=SUM(AD7:AD{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C31"] = string.Format("=SUM(AE7:AE{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C32"] = string.Format("=SUM(AF7:AF{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C33"] = string.Format("=SUM(AG7:AG{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C34"] = string.Format("=SUM(AH7:AH{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C35"] = string.Format("=SUM(AI7:AI{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C36"] = string.Format("=SUM(AJ7:AJ{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C37"] = string.Format("=SUM(AK7:AK{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C38"] = string.Format("=SUM(AL7:AL{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C39"] = string.Format("=SUM(AM7:AM{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C40"] = string.Format("=SUM(AN7:AN{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C41"] = string.Format("=SUM(AO7:AO{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C42"] = string.Format("=SUM(AP7:AP{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C43"] = string.Format("=SUM(AQ7:AQ{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C44"] = string.Format("=SUM(AR7:AR{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            // Added first so that dt2 index 0 is sheet row 6. The loop then appends this parent's
            // children at indexes 1 onward.
            dt2.Rows.Add(temp);
            // Walks the query rows in order and inserts a subtotal row whenever pID changes. The
            // subtotal ranges are right only if the ORDER BY keeps each parent's rows together and
            // each parent has exactly cntParent rows in the result.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dr = dt.Rows[i];
                // Row 0 has the same pID as the seed row, so the first parent does not get a
                // second subtotal row.
                if (Convert.ToInt16(dt.Rows[i]["pID"]) != pID)
                {
                    temp = dt2.NewRow();
                    temp["gID"] = dr["pGroup"];
                    // dt2.Rows.Count is the new row's index, so it sits on sheet row Count+6 and
                    // its children on Count+7 to Count+6+cntParent. After a first parent with 3
                    // children, Count is 4 and the row is sheet row 10. A parent with 2 children
                    // then gets =SUM(D11:D12).
                    temp["C4"] = string.Format("=SUM(D{1}:D{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7);
                    temp["C5"] = string.Format("=SUM(E{1}:E{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7);
                    temp["C6"] = string.Format("=SUM(F{1}:F{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7);
                    temp["C7"] = string.Format("=SUM(G{1}:G{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7);
                    temp["C8"] = string.Format("=SUM(H{1}:H{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7);
                    temp["C9"] = string.Format("=SUM(I{1}:I{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7);
                    temp["C10"] = string.Format("=SUM(J{1}:J{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7);
                    temp["C11"] = string.Format("=SUM(K{1}:K{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C12"] = string.Format("=SUM(L{1}:L{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C13"] = string.Format("=SUM(M{1}:M{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C14"] = string.Format("=SUM(N{1}:N{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C15"] = string.Format("=SUM(O{1}:O{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C16"] = string.Format("=SUM(P{1}:P{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C17"] = string.Format("=SUM(Q{1}:Q{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C18"] = string.Format("=SUM(R{1}:R{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C19"] = string.Format("=SUM(S{1}:S{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C20"] = string.Format("=SUM(T{1}:T{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C21"] = string.Format("=SUM(U{1}:U{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C22"] = string.Format("=SUM(V{1}:V{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C23"] = string.Format("=SUM(W{1}:W{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C24"] = string.Format("=SUM(X{1}:X{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C25"] = string.Format("=SUM(Y{1}:Y{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C26"] = string.Format("=SUM(Z{1}:Z{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C27"] = string.Format("=SUM(AA{1}:AA{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C28"] = string.Format("=SUM(AB{1}:AB{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C29"] = string.Format("=SUM(AC{1}:AC{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C30"] = string.Format("=SUM(AD{1}:AD{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C31"] = string.Format("=SUM(AE{1}:AE{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C32"] = string.Format("=SUM(AF{1}:AF{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C33"] = string.Format("=SUM(AG{1}:AG{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C34"] = string.Format("=SUM(AH{1}:AH{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C35"] = string.Format("=SUM(AI{1}:AI{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C36"] = string.Format("=SUM(AJ{1}:AJ{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C37"] = string.Format("=SUM(AK{1}:AK{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C38"] = string.Format("=SUM(AL{1}:AL{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C39"] = string.Format("=SUM(AM{1}:AM{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C40"] = string.Format("=SUM(AN{1}:AN{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C41"] = string.Format("=SUM(AO{1}:AO{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C42"] = string.Format("=SUM(AP{1}:AP{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C43"] = string.Format("=SUM(AQ{1}:AQ{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C44"] = string.Format("=SUM(AR{1}:AR{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7);
                    // pID is updated here so the remaining rows of this parent skip the branch.
                    pID = Convert.ToInt16(dt.Rows[i]["pID"]);
                    dt2.Rows.Add(temp);
                }
                // Child row: gID and gGroup go to columns A and B, and All1 (always '') goes to C.
                // The count columns are copied exactly as the query returned them, null for groups
                // without cases.
                temp = dt2.NewRow();
                temp["gID"] = dr["gID"];
                temp["gGroup"] = dr["gGroup"];
                temp["C4"] = dr["C4"];
                // Fills the C4 template "=SUM(E{0}:F{0})" with this row's sheet number, Count+6,
                // taken before the row is added; at index 1 it becomes =SUM(E7:F7). A null C4
                // converts to an empty string, so the cell stays empty.
                temp["C4"] = string.Format(temp["C4"].ToString(), dt2.Rows.Count + 6);
                temp["C5"] = dr["C5"];
                temp["C6"] = dr["C6"];
                temp["C7"] = dr["C7"];
                temp["C8"] = dr["C8"];
                temp["C9"] = dr["C9"];
                temp["C10"] = dr["C10"];
                temp["C11"] = dr["C11"];
                temp["C12"] = dr["C12"];
                temp["C13"] = dr["C13"];
                temp["C14"] = dr["C14"];
                temp["C15"] = dr["C15"];
                temp["C16"] = dr["C16"];
                temp["C17"] = dr["C17"];
                temp["C18"] = dr["C18"];
                temp["C19"] = dr["C19"];
                temp["C20"] = dr["C20"];
                temp["C21"] = dr["C21"];
                temp["C22"] = dr["C22"];
                temp["C23"] = dr["C23"];
                temp["C24"] = dr["C24"];
                temp["C25"] = dr["C25"];
                temp["C26"] = dr["C26"];
                temp["C27"] = dr["C27"];
                temp["C28"] = dr["C28"];
                temp["C29"] = dr["C29"];
                temp["C30"] = dr["C30"];
                temp["C31"] = dr["C31"];
                temp["C32"] = dr["C32"];
                temp["C33"] = dr["C33"];
                temp["C34"] = dr["C34"];
                temp["C35"] = dr["C35"];
                temp["C36"] = dr["C36"];
                temp["C37"] = dr["C37"];
                temp["C38"] = dr["C38"];
                temp["C39"] = dr["C39"];
                temp["C40"] = dr["C40"];
                temp["C41"] = dr["C41"];
                temp["C42"] = dr["C42"];
                temp["C43"] = dr["C43"];
                temp["C44"] = dr["C44"];
                // The stage total template gets the same row number. On row 7 it becomes
                // =SUM(AM7:AQ7), which adds the five stage columns of that row.
                temp["C44"] = string.Format(temp["C44"].ToString(), dt2.Rows.Count + 6);
                dt2.Rows.Add(temp);
            }
            // The array has one extra row for the grand total. The whole block can then go to
            // Excel in a single Value2 assignment instead of one COM call per cell.
            object[,] rows = new object[dt2.Rows.Count + 1, dt2.Columns.Count];
            int row;
            for (row = 0; row < dt2.Rows.Count; row++)
                for (int j = 0; j < dt2.Columns.Count; j++)
                    rows[row, j] = dt2.Rows[row][j];
            // rCnt2 is the grand total's sheet row: data fills rows 6 to Count+5 and the total
            // goes on Count+6. cName2 is used as the letter of the last column, so range2 closes
            // the block written from A6.
            int rCnt2 = dt2.Rows.Count + 6;
            string cName2 = Global.GetColumnName(dt2.Columns.Count);
            string range2 = cName2 + rCnt2;
            // Column A of the total row gets the next running number, one past the number of dt2
            // rows, and column B gets the label.
            rows[row, 0] = row + 1;
            rows[row, 1] = "Бүгд: ";
            // These column sums cover rows 6 to Count+5, which include subtotal and child rows
            // alike. Every one of them, from column C on, is replaced further down by a sum over
            // the subtotal rows only.
            for (int j = 2; j < dt2.Columns.Count; j++)
                rows[row, j] = "=SUM(" + Global.GetColumnName(j + 1) + "6:" + Global.GetColumnName(j + 1) + (dt2.Rows.Count + 5) + ")";
            // Writes the whole block in one call. Excel enters strings that begin with = as
            // formulas, which is how the subtotal, row-total and stage-total texts become live
            // formulas.
            ws.get_Range("A6:" + range2).Value2 = rows;
            // Column B of the data is centred vertically, left aligned and unwrapped. A later step
            // turns wrapping back on for A and B.
            ws.get_Range(string.Format("B6:B{0}", rCnt2)).VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
            ws.get_Range(string.Format("B6:B{0}", rCnt2)).HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
            ws.get_Range(string.Format("B6:B{0}", rCnt2)).WrapText = false;

            // The grand total adds only the subtotal rows, starting with row 6, which always holds
            // the first subtotal.
            var formula = "=SUM(AR6";
            for (int i = 0; i < dt2.Rows.Count; i++)
            {
                // Subtotal rows are recognised by an empty gGroup. A child row whose group name is
                // null or empty would also be merged, bolded and added to the grand total.
                if (dt2.Rows[i]["gGroup"].ToString() == String.Empty)
                {
                    // A and B of a subtotal row are merged so the parent name written in A spans
                    // both columns.
                    var range = string.Format("A{0}:B{0}", i + 6);
                    ws.get_Range(range).Merge();
                    range = string.Format("A{0}:AR{0}", i + 6);
                    ws.get_Range(range).Font.Bold = true;
                    // Row 6 already opens the formula, so index 0 is not added again.
                    if (i > 0)
                    {
                        formula += string.Format(", AR{0}", i + 6);
                    }
                }
            }
            formula += ")";
            // Every AR becomes a {0} placeholder. With subtotals on rows 6 and 10, "=SUM(AR6,
            // AR10)" becomes "=SUM({0}6, {0}10)" and then "=SUM(D6, D10)" for column D. This works
            // because no other part of the text contains AR.
            formula = formula.Replace("AR", "{0}");
            // Columns 3 to the column count (C to AR) each get that formula on the grand total
            // row, replacing the per-column sums written with the array.
            for (int i = 3; i <= dt2.Columns.Count; i++)
            {
                ws.get_Range(Global.GetColumnName(i) + rCnt2).Value = string.Format(formula, Global.GetColumnName(i));
            }
            // Final widths are set after the data: A narrow for running numbers, B 30 for names,
            // and later C at 4. Because they come last, the earlier AutoFit no longer affects
            // these columns.
            ws.get_Range("A1").ColumnWidth = 3;
            ws.get_Range("B1").ColumnWidth = 30;
            // Left alignment starts at row 7, so the merged name on row 6 keeps the centring
            // applied to the whole sheet.
            ws.get_Range("A7:B" + rCnt2).HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
            ws.get_Range("A1:B" + rCnt2).WrapText = true;
            // Bolds the stage total column and the grand total row; subtotal rows were already
            // bolded in the loop.
            ws.get_Range("AR6:AR" + rCnt2).Font.Bold = true;
            ws.get_Range(string.Format("C{0}:AR{0}", rCnt2)).Font.Bold = true;
            // Thin borders around every data cell, from the first subtotal row to the grand total.
            ws.get_Range("A6:AR" + rCnt2).Borders.Weight = Excel.XlBorderWeight.xlThin;

            ws.get_Range("C1").ColumnWidth = 4;
        }

        /// <summary>
        /// Эмнэлзүйн ангиллаар дор харгалзан шинээр бүртгэгдсэн хорт хавдрын өвчлөлийн тайлан үүсгэнэ.
        /// </summary>
        private void GetSummaryReport1(string sumType, string query)
        {
            // Clinical-stage twin of GetSummaryReport, with the same steps and row arithmetic. Its
            // query has C4..C43, so the sheet has 43 columns, A to AQ, with four stage columns
            // AM..AP and their total in AQ. Excel is started the same way and left open.
            xl = new Excel.Application();
            xl.Visible = false;
            wkb = xl.Workbooks.Add("WorkBook");
            ws = wkb.ActiveSheet;
            xl.Visible = true;
            xl.UserControl = true;
            // Same title cell and merge as the TNM layout, with the clinical wording.
            ws.get_Range("A1").Value = "ЭМТ-303.1 Шинээр бүртгэгдсэн хорт хавдрын өвчлөлийн тайлан /Эмнэлзүйн ангилалаар/";
            ws.get_Range("A1:AN1").Merge();
            ws.get_Range("A1:AN1").HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
            ws.get_Range("A1:AN1").Font.Size = 14;
            ws.get_Range("A1:AN1").Font.Bold = true;

            ws.Cells[2, 1] = "М/Д";
            ws.Cells[2, 2] = sumType;
            ws.Cells[2, 3] = "Бүртгэгдсэн өвчлөл бүгд";
            ws.Cells[2, 4] = "Шинээр бүртгэгдсэн хорт хавдар";
            ws.Cells[2, 7] = "Шинээр бүртгэгдсэн хорт хавдар нас, хүйсээр";
            // Stage block heading at AM; the merge below spans it over AM2:AQ2.
            ws.Cells[2, 39] = "Эмнэлзүйн ангиллаар үе шат";

            ws.Cells[3, 4] = "Бүгд";
            ws.Cells[3, 5] = "Эр-1";
            ws.Cells[3, 6] = "Эм-2";
            ws.Cells[3, 7] = "0-4 нас";
            ws.Cells[3, 9] = "5-9 нас";
            ws.Cells[3, 11] = "10-14 нас";
            ws.Cells[3, 13] = "15-19 нас";
            ws.Cells[3, 15] = "20-24 нас";
            ws.Cells[3, 17] = "25-29 нас";
            ws.Cells[3, 19] = "30-34 нас";
            ws.Cells[3, 21] = "35-39 нас";
            ws.Cells[3, 23] = "40-44 нас";
            ws.Cells[3, 25] = "45-49 нас";
            ws.Cells[3, 27] = "50-54 нас";
            ws.Cells[3, 29] = "55-59 нас";
            ws.Cells[3, 31] = "60-64 нас";
            ws.Cells[3, 33] = "65-69 нас";
            ws.Cells[3, 35] = "70-74 нас";
            ws.Cells[3, 37] = "75< нас";
            // The four clinical stages fill AM..AP and their total sits in AQ, one column left of
            // the TNM layout's total.
            ws.Cells[3, 39] = "Эмнэлзүйн I үе";
            ws.Cells[3, 40] = "Эмнэлзүйн II үе";
            ws.Cells[3, 41] = "Эмнэлзүйн III үе";
            ws.Cells[3, 42] = "Эмнэлзүйн IV үе";
            ws.Cells[3, 43] = "Бүгд";

            ws.Cells[4, 7] = "1";
            ws.Cells[4, 8] = "2";
            ws.Cells[4, 9] = "1";
            ws.Cells[4, 10] = "2";
            ws.Cells[4, 11] = "1";
            ws.Cells[4, 12] = "2";
            ws.Cells[4, 13] = "1";
            ws.Cells[4, 14] = "2";
            ws.Cells[4, 15] = "1";
            ws.Cells[4, 16] = "2";
            ws.Cells[4, 17] = "1";
            ws.Cells[4, 18] = "2";
            ws.Cells[4, 19] = "1";
            ws.Cells[4, 20] = "2";
            ws.Cells[4, 21] = "1";
            ws.Cells[4, 22] = "2";
            ws.Cells[4, 23] = "1";
            ws.Cells[4, 24] = "2";
            ws.Cells[4, 25] = "1";
            ws.Cells[4, 26] = "2";
            ws.Cells[4, 27] = "1";
            ws.Cells[4, 28] = "2";
            ws.Cells[4, 29] = "1";
            ws.Cells[4, 30] = "2";
            ws.Cells[4, 31] = "1";
            ws.Cells[4, 32] = "2";
            ws.Cells[4, 33] = "1";
            ws.Cells[4, 34] = "2";
            ws.Cells[4, 35] = "1";
            ws.Cells[4, 36] = "2";
            ws.Cells[4, 37] = "1";
            ws.Cells[4, 38] = "2";

            // Column numbering ends at AQ with 41, one column short of the TNM layout.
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

            //Бүх мэдээллийг 9-р фонттой болгох
            ws.Cells.Font.Size = 9;
            // Puts the title back to 14 after the whole-sheet size change; it has to follow that
            // line.
            ws.get_Range("A1:AN1").Font.Size = 14;

            string[] merge;

            // Same merge list as the TNM layout, except that the stage heading spans AM2:AQ2.
            merge = "A2:A5, B2:B4, C2:C4, D2:F2, D3:D4, E3:E4, F3:F4, G2:AL2, G3:H3, I3:J3, K3:L3, M3:N3, O3:P3, Q3:R3, S3:T3, U3:V3, W3:X3, Y3:Z3, AA3:AB3, AC3:AD3, AE3:AF3, AG3:AH3, AI3:AJ3, AK3:AL3, AO3:AO4, AP3:AP4, AQ3:AQ4, AR3:AR4, AM3:AM4, AN3:AN4, AM2:AQ2".Trim().Split(',');
            foreach (var range in merge)
                ws.get_Range(range).Merge();

            // Rotation covers AM3:AQ4, which holds the four stage labels and their total.
            merge = "A2:A5, D3:D4, C2:C4, E3:E4, F3:F4, G3:AL3, AM3:AQ4".Trim().Split(',');
            foreach (var range in merge)
                ws.get_Range(range).Orientation = 90;

            ws.get_Range("A3:AR3").RowHeight += 20;

            ws.get_Range("D2:F2").Font.Size = 8;

            merge = "G3:AH3, AI3:AI4, C2:C4, D2:F2".Trim().Split(',');
            foreach (var range in merge)
                ws.get_Range(range).WrapText = true;

            ws.Cells.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;

            merge = "B2:B4, A2:A5, G2:AR2, AM3:AQ4, D3:F4".Trim().Split(',');
            foreach (var range in merge)
                ws.get_Range(range).VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

            ws.Columns.AutoFit();

            ws.get_Range("B2:B4").ColumnWidth = 30;
            ws.get_Range("C2:C4").ColumnWidth = 5;
            ws.get_Range("D3:F3").ColumnWidth += 1;

            ws.get_Range("A3:AR3").RowHeight += 30;
            ws.get_Range("A2:AR2").RowHeight += 10;

            ws.get_Range("G4:L4").ColumnWidth = ws.get_Range("U4").ColumnWidth;

            // Header borders stop at AQ, the last column of this layout.
            ws.get_Range("A2:AQ5").Borders.Weight = Excel.XlBorderWeight.xlThin;
            // Wraps the stage block heading so it fits within the five narrow columns it spans.
            ws.get_Range("AM2:AQ2").WrapText = true;

            // Rows come back with clinical stage counts from EmnelzuinUeShatID in C39..C42 and the
            // stage total template in C43.
            DataTable dt = Global.Connect.SelectTable(query);

            // Leaves gID, gGroup, All1 and C4..C43: 43 columns mapped to A..AQ, so AQ holds the
            // stage total.
            DataTable dt2 = dt.Clone();
            dt2.Columns.Remove("pID");
            dt2.Columns.Remove("pGroup");
            dt2.Columns.Remove("cntParent");

            // Retyped to Object for the same reason as in the TNM method, which is possible only
            // because dt2 is still empty.
            dt2.Columns["gID"].DataType = typeof(System.Object);
            dt2.Columns["C4"].DataType = typeof(System.Object);
            dt2.Columns["C5"].DataType = typeof(System.Object);
            dt2.Columns["C6"].DataType = typeof(System.Object);
            dt2.Columns["C7"].DataType = typeof(System.Object);
            dt2.Columns["C8"].DataType = typeof(System.Object);
            dt2.Columns["C9"].DataType = typeof(System.Object);
            dt2.Columns["C10"].DataType = typeof(System.Object);
            dt2.Columns["C11"].DataType = typeof(System.Object);
            dt2.Columns["C12"].DataType = typeof(System.Object);
            dt2.Columns["C13"].DataType = typeof(System.Object);
            dt2.Columns["C14"].DataType = typeof(System.Object);
            dt2.Columns["C15"].DataType = typeof(System.Object);
            dt2.Columns["C16"].DataType = typeof(System.Object);
            dt2.Columns["C17"].DataType = typeof(System.Object);
            dt2.Columns["C18"].DataType = typeof(System.Object);
            dt2.Columns["C19"].DataType = typeof(System.Object);
            dt2.Columns["C20"].DataType = typeof(System.Object);
            dt2.Columns["C21"].DataType = typeof(System.Object);
            dt2.Columns["C22"].DataType = typeof(System.Object);
            dt2.Columns["C23"].DataType = typeof(System.Object);
            dt2.Columns["C24"].DataType = typeof(System.Object);
            dt2.Columns["C25"].DataType = typeof(System.Object);
            dt2.Columns["C26"].DataType = typeof(System.Object);
            dt2.Columns["C27"].DataType = typeof(System.Object);
            dt2.Columns["C28"].DataType = typeof(System.Object);
            dt2.Columns["C29"].DataType = typeof(System.Object);
            dt2.Columns["C30"].DataType = typeof(System.Object);
            dt2.Columns["C31"].DataType = typeof(System.Object);
            dt2.Columns["C32"].DataType = typeof(System.Object);
            dt2.Columns["C33"].DataType = typeof(System.Object);
            dt2.Columns["C34"].DataType = typeof(System.Object);
            dt2.Columns["C35"].DataType = typeof(System.Object);
            dt2.Columns["C36"].DataType = typeof(System.Object);
            dt2.Columns["C37"].DataType = typeof(System.Object);
            dt2.Columns["C38"].DataType = typeof(System.Object);
            dt2.Columns["C39"].DataType = typeof(System.Object);
            dt2.Columns["C40"].DataType = typeof(System.Object);
            dt2.Columns["C41"].DataType = typeof(System.Object);
            dt2.Columns["C42"].DataType = typeof(System.Object);
            dt2.Columns["C43"].DataType = typeof(System.Object);

            // Seeds the first parent's subtotal on sheet row 6, summing rows 7 to cntParent+6, as
            // in the TNM layout.
            int pID = Convert.ToInt16(dt.Rows[0]["pID"]);
            DataRow dr = dt.Rows[0];
            DataRow temp = dt2.NewRow();
            temp["gID"] = dr["pGroup"];
            temp["C4"] = string.Format("=SUM(D7:D{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6);
            temp["C5"] = string.Format("=SUM(E7:E{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6);
            temp["C6"] = string.Format("=SUM(F7:F{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6);
            temp["C7"] = string.Format("=SUM(G7:G{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6);
            temp["C8"] = string.Format("=SUM(H7:H{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6);
            temp["C9"] = string.Format("=SUM(I7:I{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6);
            temp["C10"] = string.Format("=SUM(J7:J{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6);
            temp["C11"] = string.Format("=SUM(K7:K{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C12"] = string.Format("=SUM(L7:L{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C13"] = string.Format("=SUM(M7:M{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C14"] = string.Format("=SUM(N7:N{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C15"] = string.Format("=SUM(O7:O{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C16"] = string.Format("=SUM(P7:P{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C17"] = string.Format("=SUM(Q7:Q{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C18"] = string.Format("=SUM(R7:R{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C19"] = string.Format("=SUM(S7:S{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C20"] = string.Format("=SUM(T7:T{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C21"] = string.Format("=SUM(U7:U{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C22"] = string.Format("=SUM(V7:V{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C23"] = string.Format("=SUM(W7:W{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C24"] = string.Format("=SUM(X7:X{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C25"] = string.Format("=SUM(Y7:Y{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C26"] = string.Format("=SUM(Z7:Z{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C27"] = string.Format("=SUM(AA7:AA{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C28"] = string.Format("=SUM(AB7:AB{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C29"] = string.Format("=SUM(AC7:AC{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C30"] = string.Format("=SUM(AD7:AD{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C31"] = string.Format("=SUM(AE7:AE{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C32"] = string.Format("=SUM(AF7:AF{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C33"] = string.Format("=SUM(AG7:AG{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C34"] = string.Format("=SUM(AH7:AH{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C35"] = string.Format("=SUM(AI7:AI{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C36"] = string.Format("=SUM(AJ7:AJ{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C37"] = string.Format("=SUM(AK7:AK{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C38"] = string.Format("=SUM(AL7:AL{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C39"] = string.Format("=SUM(AM7:AM{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C40"] = string.Format("=SUM(AN7:AN{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C41"] = string.Format("=SUM(AO7:AO{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            temp["C42"] = string.Format("=SUM(AP7:AP{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            // The last column here is C43. Setting C44 would throw, because dt2 has no such
            // column.
            temp["C43"] = string.Format("=SUM(AQ7:AQ{0})", Convert.ToInt16(dt.Rows[0]["cntParent"]) + 6); ;
            dt2.Rows.Add(temp);
            // Same walk as the TNM method. A subtotal row goes in at each change of pID, and each
            // parent's rows must be contiguous and exactly cntParent in number.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dr = dt.Rows[i];
                if (Convert.ToInt16(dt.Rows[i]["pID"]) != pID)
                {
                    temp = dt2.NewRow();
                    temp["gID"] = dr["pGroup"];
                    // Same index arithmetic: the new subtotal sits on sheet row Count+6 and sums
                    // rows Count+7 to Count+6+cntParent.
                    temp["C4"] = string.Format("=SUM(D{1}:D{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7);
                    temp["C5"] = string.Format("=SUM(E{1}:E{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7);
                    temp["C6"] = string.Format("=SUM(F{1}:F{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7);
                    temp["C7"] = string.Format("=SUM(G{1}:G{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7);
                    temp["C8"] = string.Format("=SUM(H{1}:H{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7);
                    temp["C9"] = string.Format("=SUM(I{1}:I{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7);
                    temp["C10"] = string.Format("=SUM(J{1}:J{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7);
                    temp["C11"] = string.Format("=SUM(K{1}:K{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C12"] = string.Format("=SUM(L{1}:L{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C13"] = string.Format("=SUM(M{1}:M{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C14"] = string.Format("=SUM(N{1}:N{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C15"] = string.Format("=SUM(O{1}:O{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C16"] = string.Format("=SUM(P{1}:P{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C17"] = string.Format("=SUM(Q{1}:Q{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C18"] = string.Format("=SUM(R{1}:R{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C19"] = string.Format("=SUM(S{1}:S{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C20"] = string.Format("=SUM(T{1}:T{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C21"] = string.Format("=SUM(U{1}:U{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C22"] = string.Format("=SUM(V{1}:V{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C23"] = string.Format("=SUM(W{1}:W{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C24"] = string.Format("=SUM(X{1}:X{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C25"] = string.Format("=SUM(Y{1}:Y{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C26"] = string.Format("=SUM(Z{1}:Z{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C27"] = string.Format("=SUM(AA{1}:AA{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C28"] = string.Format("=SUM(AB{1}:AB{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C29"] = string.Format("=SUM(AC{1}:AC{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C30"] = string.Format("=SUM(AD{1}:AD{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C31"] = string.Format("=SUM(AE{1}:AE{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C32"] = string.Format("=SUM(AF{1}:AF{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C33"] = string.Format("=SUM(AG{1}:AG{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C34"] = string.Format("=SUM(AH{1}:AH{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C35"] = string.Format("=SUM(AI{1}:AI{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C36"] = string.Format("=SUM(AJ{1}:AJ{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C37"] = string.Format("=SUM(AK{1}:AK{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C38"] = string.Format("=SUM(AL{1}:AL{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C39"] = string.Format("=SUM(AM{1}:AM{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C40"] = string.Format("=SUM(AN{1}:AN{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C41"] = string.Format("=SUM(AO{1}:AO{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C42"] = string.Format("=SUM(AP{1}:AP{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    temp["C43"] = string.Format("=SUM(AQ{1}:AQ{0})", dt2.Rows.Count + 6 + Convert.ToInt16(dt.Rows[i]["cntParent"]), dt2.Rows.Count + 7); ;
                    pID = Convert.ToInt16(dt.Rows[i]["pID"]);
                    dt2.Rows.Add(temp);
                }
                // Child row copied from the query, with the C4 and C43 templates completed by this
                // row's sheet number.
                temp = dt2.NewRow();
                temp["gID"] = dr["gID"];
                temp["gGroup"] = dr["gGroup"];
                temp["C4"] = dr["C4"];
                temp["C4"] = string.Format(temp["C4"].ToString(), dt2.Rows.Count + 6);
                temp["C5"] = dr["C5"];
                temp["C6"] = dr["C6"];
                temp["C7"] = dr["C7"];
                temp["C8"] = dr["C8"];
                temp["C9"] = dr["C9"];
                temp["C10"] = dr["C10"];
                temp["C11"] = dr["C11"];
                temp["C12"] = dr["C12"];
                temp["C13"] = dr["C13"];
                temp["C14"] = dr["C14"];
                temp["C15"] = dr["C15"];
                temp["C16"] = dr["C16"];
                temp["C17"] = dr["C17"];
                temp["C18"] = dr["C18"];
                temp["C19"] = dr["C19"];
                temp["C20"] = dr["C20"];
                temp["C21"] = dr["C21"];
                temp["C22"] = dr["C22"];
                temp["C23"] = dr["C23"];
                temp["C24"] = dr["C24"];
                temp["C25"] = dr["C25"];
                temp["C26"] = dr["C26"];
                temp["C27"] = dr["C27"];
                temp["C28"] = dr["C28"];
                temp["C29"] = dr["C29"];
                temp["C30"] = dr["C30"];
                temp["C31"] = dr["C31"];
                temp["C32"] = dr["C32"];
                temp["C33"] = dr["C33"];
                temp["C34"] = dr["C34"];
                temp["C35"] = dr["C35"];
                temp["C36"] = dr["C36"];
                temp["C37"] = dr["C37"];
                temp["C38"] = dr["C38"];
                temp["C39"] = dr["C39"];
                temp["C40"] = dr["C40"];
                temp["C41"] = dr["C41"];
                temp["C42"] = dr["C42"];
                temp["C43"] = dr["C43"];
                // The stage total template "=SUM(AM{0}:AP{0})" gets the row number; on row 7 it
                // becomes =SUM(AM7:AP7), the four clinical stages.
                temp["C43"] = string.Format(temp["C43"].ToString(), dt2.Rows.Count + 6);
                dt2.Rows.Add(temp);
            }
            // One extra array row for the grand total, written together with the data in a single
            // Value2 assignment.
            object[,] rows = new object[dt2.Rows.Count + 1, dt2.Columns.Count];
            int row;
            for (row = 0; row < dt2.Rows.Count; row++)
                for (int j = 0; j < dt2.Columns.Count; j++)
                    rows[row, j] = dt2.Rows[row][j];
            // rCnt2 is the grand total row, one below the last data row; range2 ends at the letter
            // of column 43.
            int rCnt2 = dt2.Rows.Count + 6;
            string cName2 = Global.GetColumnName(dt2.Columns.Count);
            string range2 = cName2 + rCnt2;
            rows[row, 0] = row + 1;
            rows[row, 1] = "Бүгд: ";
            // Sums over all data rows, each replaced from column C on by the subtotal-only formula
            // built below.
            for (int j = 2; j < dt2.Columns.Count; j++)
                rows[row, j] = "=SUM(" + Global.GetColumnName(j + 1) + "6:" + Global.GetColumnName(j + 1) + (dt2.Rows.Count + 5) + ")";
            ws.get_Range("A6:" + range2).Value2 = rows;
            ws.get_Range(string.Format("B6:B{0}", rCnt2)).VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
            ws.get_Range(string.Format("B6:B{0}", rCnt2)).HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
            ws.get_Range(string.Format("B6:B{0}", rCnt2)).WrapText = false;

            // The grand total is built from the AQ cells of the subtotal rows; AQ is then swapped
            // for each column letter.
            var formula = "=SUM(AQ6";
            for (int i = 0; i < dt2.Rows.Count; i++)
            {
                // Rows with empty gGroup are treated as subtotals, as in the TNM layout.
                if (dt2.Rows[i]["gGroup"].ToString() == String.Empty)
                {
                    var range = string.Format("A{0}:B{0}", i + 6);
                    ws.get_Range(range).Merge();
                    range = string.Format("A{0}:AQ{0}", i + 6);
                    ws.get_Range(range).Font.Bold = true;
                    if (i > 0)
                    {
                        formula += string.Format(", AQ{0}", i + 6);
                    }
                }
            }
            formula += ")";
            // The swap relies on AQ appearing nowhere else in the formula text. With subtotals on
            // rows 6 and 9, column E gets =SUM(E6, E9).
            formula = formula.Replace("AQ", "{0}");
            // Columns C to AQ get the grand total formula on row rCnt2.
            for (int i = 3; i <= dt2.Columns.Count; i++)
            {
                ws.get_Range(Global.GetColumnName(i) + rCnt2).Value = string.Format(formula, Global.GetColumnName(i));
            }
            // Final widths come after the data so they override the earlier AutoFit.
            ws.get_Range("A1").ColumnWidth = 3;
            ws.get_Range("B1").ColumnWidth = 30;
            ws.get_Range("A7:B" + rCnt2).HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
            ws.get_Range("A1:B" + rCnt2).WrapText = true;
            // Bolds the clinical stage total column and the grand total row.
            ws.get_Range("AQ6:AQ" + rCnt2).Font.Bold = true;
            ws.get_Range(string.Format("C{0}:AQ{0}", rCnt2)).Font.Bold = true;
            // Borders around the data block, ending at AQ.
            ws.get_Range("A6:AQ" + rCnt2).Borders.Weight = Excel.XlBorderWeight.xlThin;

            ws.get_Range("C1").ColumnWidth = 4;
        }

        /// <summary>
        /// Цонхыг хаах
        /// </summary>
        /// <param name="sender">button</param>
        /// <param name="e"></param>
        private void button1_Click(object sender, EventArgs e)
        {
            // Closing only disposes the form. Nothing here touches xl, so the Excel window and its
            // unsaved workbook stay open.
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            // Standard designer pattern: the container is disposed only on an explicit dispose,
            // not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a fixed-border dialog with a bold label saying the report was produced
        /// and a close button. It also attaches EMT3031_Load to Load, which is where the whole
        /// report is built, before the dialog appears.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(98, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(269, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "ТАЙЛАН МЭДЭЭГ АМЖИЛТТАЙ ГАРГАЛАА.";
            // 
            // button1
            // 
            this.button1.Image = global::SmartCancerWindows.Properties.Resources.del;
            this.button1.Location = new System.Drawing.Point(177, 25);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(111, 57);
            this.button1.TabIndex = 1;
            this.button1.Text = "Цонхыг хаах";
            this.button1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // EMT3031
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(465, 85);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Name = "EMT3031";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ЭМТ-303.1 Шинээр бүртгэгдсэн хорт хавдрын өвчлөлийн тайлан";
            this.Load += new System.EventHandler(this.EMT3031_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

}
