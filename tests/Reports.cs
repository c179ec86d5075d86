using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Microsoft.Office.Interop.Excel;
using SmartCancerWindows.Forms.CrystalForms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmartCancerWindows.Tests
{
    /// <summary>
    /// Opens report forms as the program does, on a database made from the schema and the given
    /// rows, and reads the workbook that each fills.
    /// </summary>
    public static class Reports
    {
        /// <summary>
        /// The reporting period of the tests.
        /// </summary>
        public static readonly DateTime Begin = new DateTime(2024, 1, 1), End = new DateTime(2024, 12, 31);

        public const string Places = @"
            INSERT INTO [Zone] VALUES (1, 'West'), (2, 'Centre');
            INSERT INTO Aimag VALUES ('1', 'Arkhangai', 1), ('2', 'Bayan-Olgii', 1), ('3', 'Bayankhongor', 2);
            INSERT INTO ParentGroup VALUES (1, 'Digestive'), (10, 'Skin tumours');
            INSERT INTO IcdGroup1 VALUES (1, 'Stomach', 1), (2, 'Liver', 1), (3, 'Skin', 10);
            INSERT INTO Morphology VALUES (1, 'C16', 1), (2, 'C22', 2), (3, 'C44', 3);";

        public static void Database(string rows)
        {
            File.Delete("SmartCancer.db");
            using (var connection = new SqliteConnection("Data Source=SmartCancer.db"))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = File.ReadAllText("SmartCancer.sql") + Places + rows;
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Shows the form, which builds its report on Load, and returns the sheet that it filled.
        /// </summary>
        public static Worksheet Run(Form form)
        {
            Workbooks books = new Microsoft.Office.Interop.Excel.Application().Workbooks;
            int count = books.Count;
            using (form)
                form.Show();
            Assert.Equal(count + 1, books.Count);
            return books[books.Count].ActiveSheet;
        }

        /// <summary>
        /// The non-zero counts of a row, named after the query's columns: "C5=1 C25=2", where
        /// sheet column C holds the query's column C{first}.
        /// </summary>
        public static string Counts(object[] row, int first)
        {
            return string.Join(" ", row.Select((v, i) => v is long && (long)v != 0 ? "C" + (i + first) + "=" + v : null).Where(c => c != null));
        }

        /// <summary>
        /// The sheet's row whose column B (or A, on a subtotal row) holds the name, from column C.
        /// </summary>
        public static object[] Row(Worksheet sheet, string name)
        {
            for (int row = 6; ; row++)
            {
                if (sheet.Cells[row, 1].Value == null && sheet.Cells[row, 2].Value == null)
                    throw new ArgumentException(name + " isn't on the sheet");
                if (name.Equals(sheet.Cells[row, 2].Value) || name.Equals(sheet.Cells[row, 1].Value))
                {
                    var values = new object[60];
                    for (int column = 3; column < 63; column++)
                        values[column - 3] = sheet.Cells[row, column].Value;
                    return values;
                }
            }
        }
    }
}
