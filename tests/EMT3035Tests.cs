/*
 * Checks the sheet the EMT3035 form fills from four test cases, grouped once by aimag and once by
 * disease group; each test rebuilds the database from Cases before running the form.
 */
using SmartCancerWindows.Forms.CrystalForms;
using Xunit;
using static SmartCancerWindows.Tests.Reports;

namespace SmartCancerWindows.Tests
{
    public class EMT3035Tests
    {
        // Pancreas, a digestive group, comes after the skin group by ID. B1, B2 new in Arkhangai,
        // B3 in Bayankhongor; B4 reported before the period.
        const string Cases = @"
            INSERT INTO IcdGroup1 VALUES (4, 'Pancreas', 1);
            INSERT INTO Morphology VALUES (4, 'C25', 4);
            INSERT INTO AM5 (RegisterID, ICDCode, AddrAimag, AddrSum, MedeelsenOgnoo, isAM5, ShinjilgeeBaUndeslel) VALUES
            ('B1', 'C16', '1', '01', '2024-03-05', 1, '1'),
            ('B2', 'C25', '1', '01', '2024-04-05', 1, '3.2'),
            ('B3', 'C44', '3', '01', '2024-05-05', 1, '8'),
            ('B4', 'C16', '1', '01', '2023-05-05', 1, '1');";

        [Fact]
        public void ByAimagCountsTheBasesOfDiagnosis()
        {
            Database(Cases);
            var sheet = Run(new EMT3035(Begin, End, true, "0", "Аймгаар"));

            // B1 and B2 give one count each; B4 falls before the period, so neither count reaches
            // 2.
            Assert.Equal("C1=1 C4=1", Counts(Row(sheet, "Arkhangai"), 1));
            Assert.Equal("C11=1", Counts(Row(sheet, "Bayankhongor"), 1));
            // Centre's subtotal spans only Bayankhongor's row.
            Assert.Equal("=SUM(C11:C11)", Row(sheet, "Centre")[0]);
            // Index 11 is sheet column N: the grand total adds the zone subtotal cells, not a
            // range.
            Assert.Equal("=SUM(N7, N10)", Row(sheet, "Бүгд: ")[11]);
            Assert.Null(Row(sheet, "Бүгд: ")[12]);
        }

        [Fact]
        public void ByDiseaseKeepsAParentsGroupsUnderItsSubtotal()
        {
            Database(Cases);
            var sheet = Run(new EMT3035(Begin, End, true, "1", "Өвчнөөр"));

            Assert.Equal("C1=1", Counts(Row(sheet, "Stomach"), 1));
            Assert.Equal("C4=1", Counts(Row(sheet, "Pancreas"), 1));
            // Pancreas joins Stomach and Liver under Digestive by its parent, though its group ID
            // follows Skin.
            Assert.Equal("=SUM(C8:C10)", Row(sheet, "Digestive")[0]);
            Assert.Equal("=SUM(C12:C12)", Row(sheet, "Skin tumours")[0]);
        }
    }
}
