// Stand-in for Excel, a host program that doesn't run here: only the members the report forms call.
// Cells keep what is written into them as written (a formula stays its text; nothing is computed),
// and formatting is accepted and dropped. All Applications of a process share one list of
// workbooks; when the process ends, each is written to BookN.txt in the working folder, one line
// a sheet row, cells split by tabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlHAlign { xlHAlignCenter = -4108, xlHAlignLeft = -4131, xlHAlignRight = -4152 }
    public enum XlVAlign { xlVAlignCenter = -4108 }
    public enum XlBorderWeight { xlThin = 2 }

    public class Application
    {
        public bool Visible { get; set; }
        public bool UserControl { get; set; }
        public Workbooks Workbooks { get; } = Workbooks.Shared;
    }

    public class Workbooks
    {
        internal static readonly Workbooks Shared = new Workbooks();
        private readonly List<Workbook> books = new List<Workbook>();

        private Workbooks()
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Save();
        }

        public int Count { get { return books.Count; } }
        public Workbook this[int index] { get { return books[index - 1]; } }

        public Workbook Add(object template = null)
        {
            books.Add(new Workbook());
            return books[books.Count - 1];
        }

        private void Save()
        {
            for (int i = 0; i < books.Count; i++)
            {
                string path = Path.GetFullPath("Book" + (i + 1) + ".txt");
                File.WriteAllLines(path, books[i].ActiveSheet.Lines());
                Console.WriteLine(path);
            }
        }
    }

    public class _Workbook
    {
        public Worksheet ActiveSheet { get; } = new Worksheet();
        public Window[] Windows { get; } = { null, new Window() };
    }

    public class Workbook : _Workbook { }

    public class Window
    {
        public bool FreezePanes { get; set; }
    }

    public class _Worksheet
    {
        internal readonly Dictionary<Tuple<int, int>, object> Values = new Dictionary<Tuple<int, int>, object>();

        public Range Cells { get { return new Range(this, 1, 1, 1048576, 16384); } }
        public Range Range { get { return Cells; } }
        public Range Columns { get { return Cells; } }
        public Range Rows { get { return Cells; } }
        public Range this[string address] { get { return Cells[address]; } }

        public Range get_Range(object cell1, object cell2 = null)
        {
            return Cells[cell1, cell2];
        }

        internal IEnumerable<string> Lines()
        {
            int rows = Values.Keys.Select(k => k.Item1).DefaultIfEmpty().Max();
            int columns = Values.Keys.Select(k => k.Item2).DefaultIfEmpty().Max();
            for (int r = 1; r <= rows; r++)
                yield return string.Join("\t", Enumerable.Range(1, columns).Select(c => Convert.ToString(new Range(this, r, c, r, c).Value)));
        }
    }

    public class Worksheet : _Worksheet { }

    public class Range
    {
        private readonly _Worksheet sheet;
        private readonly int top, left, bottom, right;

        internal Range(_Worksheet sheet, int top, int left, int bottom, int right)
        {
            this.sheet = sheet;
            this.top = top; this.left = left; this.bottom = bottom; this.right = right;
        }

        /// <summary>
        /// An address ("A1", "A1:C3", or two corners) on the sheet, or a cell by row and column
        /// counted from this range's top-left cell, or a whole row by its number.
        /// </summary>
        public dynamic this[object cell1, object cell2 = null]
        {
            get
            {
                if (cell1 is string)
                {
                    Range first = Parse((string)cell1), last = cell2 is string ? Parse((string)cell2) : first;
                    return new Range(sheet, first.top, first.left, last.bottom, last.right);
                }
                int row = top + Convert.ToInt32(cell1) - 1, column = left + Convert.ToInt32(cell2) - 1;
                return cell2 == null ? new Range(sheet, row, left, row, right) : new Range(sheet, row, column, row, column);
            }
            set { ((Range)this[cell1, cell2]).Value = value; }
        }

        private Range Parse(string address)
        {
            int[] n = Regex.Matches(address, @"([A-Z]+)(\d+)").Cast<Match>().SelectMany(m => new[] {
                int.Parse(m.Groups[2].Value), m.Groups[1].Value.Aggregate(0, (s, c) => s * 26 + c - 'A' + 1) }).ToArray();
            return n.Length == 2 ? new Range(sheet, n[0], n[1], n[0], n[1]) : new Range(sheet, n[0], n[1], n[2], n[3]);
        }

        /// <summary>
        /// Reads the top-left cell. A two-dimensional array fills the block from the top-left
        /// cell; any other value goes into every cell of the range.
        /// </summary>
        public object Value
        {
            get
            {
                object value;
                return sheet.Values.TryGetValue(Tuple.Create(top, left), out value) ? value : null;
            }
            set
            {
                object[,] block = value as object[,];
                for (int r = top; r <= bottom; r++)
                    for (int c = left; c <= right; c++)
                        sheet.Values[Tuple.Create(r, c)] = block == null ? value : block[r - top, c - left];
            }
        }

        public object Value2 { get { return Value; } set { Value = value; } }

        public void set_Value(object rangeValueDataType, object value)
        {
            Value = value;
        }

        public void Merge(object across = null) { }
        public void AutoFit() { }
        public void Select() { }
        public XlHAlign HorizontalAlignment { get; set; }
        public XlVAlign VerticalAlignment { get; set; }
        public int Orientation { get; set; }
        public bool WrapText { get; set; }
        public bool ShrinkToFit { get; set; }
        public double ColumnWidth { get; set; }
        public double RowHeight { get; set; }
        public string NumberFormat { get; set; }
        public Font Font { get; } = new Font();
        public Borders Borders { get; } = new Borders();
    }

    public class Font
    {
        public double Size { get; set; }
        public bool Bold { get; set; }
    }

    public class Borders
    {
        public XlBorderWeight Weight { get; set; }
    }
}
