using SmartCancerWindows.Forms.CrystalForms;
using Xunit;
using static SmartCancerWindows.Tests.Reports;

namespace SmartCancerWindows.Tests
{
    public class EMT3033Tests
    {
        // Pancreas, a digestive group, comes after the skin group by ID. T1, T2 new in Arkhangai,
        // T3 in Bayankhongor; T4 under follow-up in district 20.1; T5 reported before the period.
        const string Cases = @"
            INSERT INTO IcdGroup1 VALUES (4, 'Pancreas', 1);
            INSERT INTO Morphology VALUES (4, 'C25', 4);
            INSERT INTO AM5 (RegisterID, ICDCode, AddrAimag, AddrSum, MedeelsenOgnoo, isAM5, IsLost, HiigdsenEmchilgeeID) VALUES
            ('T1', 'C16', '1', '01', '2024-03-05', 1, 0, '1'),
            ('T2', 'C25', '1', '01', '2024-04-05', 1, 0, '4'),
            ('T3', 'C44', '3', '01', '2024-05-05', 1, 0, '2'),
            ('T4', 'C44', '20', '1', '2019-05-05', 0, 0, '5'),
            ('T5', 'C16', '1', '01', '2023-05-05', 1, 0, '1');";

        [Fact]
        public void ByAimagCountsTreatmentsAndTotalsThem()
        {
            Database(Cases);
            var sheet = Run(new EMT3033(Begin, End, true, "0", "Аймгаар"));

            Assert.Equal("C1=1 C4=1", Counts(Row(sheet, "Arkhangai"), 1));
            Assert.Equal("=SUM(C7:O7)", Row(sheet, "Arkhangai")[13]);
            Assert.Equal("C2=1", Counts(Row(sheet, "Bayankhongor"), 1));
            Assert.Equal("=SUM(C10:C10)", Row(sheet, "Centre")[0]);
            Assert.Equal("=SUM(P6, P9)", Row(sheet, "Бүгд: ")[13]);
            Assert.Null(Row(sheet, "Бүгд: ")[14]);
        }

        [Fact]
        public void ByDiseaseKeepsAParentsGroupsUnderItsSubtotal()
        {
            Database(Cases);
            var sheet = Run(new EMT3033(Begin, End, true, "1", "Өвчнөөр"));

            Assert.Equal("C1=1", Counts(Row(sheet, "Stomach"), 1));
            Assert.Equal("C4=1", Counts(Row(sheet, "Pancreas"), 1));
            Assert.Equal("=SUM(C7:C9)", Row(sheet, "Digestive")[0]);
            Assert.Equal("=SUM(C11:C11)", Row(sheet, "Skin tumours")[0]);
        }

        [Fact]
        public void FollowUpByAimagLeavesOutCasesReportedBefore()
        {
            Database(Cases);
            var sheet = Run(new EMT3033(Begin, End, false, "0", "Аймгаар"));

            Assert.Equal("C1=1 C4=1", Counts(Row(sheet, "Arkhangai"), 1));
            Assert.Equal("C2=1", Counts(Row(sheet, "Bayankhongor"), 1));
        }

        [Fact]
        public void FollowUpByDiseaseTakesADistrictsCases()
        {
            Database(Cases);
            var sheet = Run(new EMT3033(Begin, End, false, "20.1", "Өвчнөөр"));

            Assert.Equal("C5=1", Counts(Row(sheet, "Skin"), 1));
            Assert.Equal("", Counts(Row(sheet, "Stomach"), 1));
        }
    }
}
