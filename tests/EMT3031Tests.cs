using System;
using SmartCancerWindows.Forms.CrystalForms;
using Xunit;
using static SmartCancerWindows.Tests.Reports;

namespace SmartCancerWindows.Tests
{
    public class EMT3031Tests
    {
        // N1 (47 years old), N2 (44: 45 years old tomorrow) new in Arkhangai; N3 new in
        // Bayankhongor; N4 reported before the period; N5 (Arkhangai) and N6 (district 20.1) are
        // skin cases, parent group 10.
        static readonly string Cases = string.Format(@"
            INSERT INTO AM5 (RegisterID, ICDCode, AddrAimag, AddrSum, Gender, Birthdate, MedeelsenOgnoo, isAM5, T, EmnelzuinUeShatID) VALUES
            ('N1', 'C16', '1', '01', '1', '{0}', '2024-03-05', 1, 'is', '1'),
            ('N2', 'C22', '1', '02', '2', '{1}', '2024-04-05', 1, '3', '3'),
            ('N3', 'C16', '3', '01', '2', '{0}', '2024-06-05', 1, '1', '1'),
            ('N4', 'C16', '3', '01', '1', '{0}', '2023-06-05', 1, '1', '1'),
            ('N5', 'C44', '1', '01', '1', '{0}', '2024-02-05', 1, '2', '2'),
            ('N6', 'C44', '20', '1', '2', '{1}', '2024-02-05', 1, '4', '4');",
            DateTime.Today.AddYears(-47).AddDays(-1).ToString("yyyy-MM-dd"), DateTime.Today.AddYears(-45).AddDays(1).ToString("yyyy-MM-dd"));

        [Fact]
        public void ByAimagCountsBySexAgeAndStage()
        {
            Database(Cases);
            var sheet = Run(new EMT3031(Begin, End, true, "0", "Аймгаар"));

            // C5, C6 by sex; C23 men and C24 women of 40-44, C25, C26 of 45-49; C39..C43 stages is, 1..4.
            Assert.Equal("C5=1 C6=1 C24=1 C25=1 C39=1 C42=1", Counts(Row(sheet, "Arkhangai"), 3));
            Assert.Equal("C6=1 C26=1 C40=1", Counts(Row(sheet, "Bayankhongor"), 3));
            Assert.Equal("=SUM(D10:D10)", Row(sheet, "Centre")[1]);
        }

        [Fact]
        public void ByDiseaseTakesTheAimagsCases()
        {
            Database(Cases);
            var sheet = Run(new EMT3031(Begin, End, true, "1", "Өвчнөөр"));

            Assert.Equal("C5=1 C25=1 C39=1", Counts(Row(sheet, "Stomach"), 3));
            Assert.Equal("C6=1 C24=1 C42=1", Counts(Row(sheet, "Liver"), 3));
            Assert.Equal("=SUM(D7:D8)", Row(sheet, "Digestive")[1]);
        }

        [Fact]
        public void ClinicalByAimagCountsGroup10()
        {
            Database(Cases);
            var sheet = Run(new EMT3031(Begin, End, false, "0", "Аймгаар"));

            // C39..C42 clinical stages I..IV.
            Assert.Equal("C5=1 C25=1 C40=1", Counts(Row(sheet, "Arkhangai"), 3));
            Assert.Equal("", Counts(Row(sheet, "Bayankhongor"), 3));
        }

        [Fact]
        public void ClinicalByDiseaseTakesADistrictsCases()
        {
            Database(Cases);
            var sheet = Run(new EMT3031(Begin, End, false, "20.1", "Өвчнөөр"));

            Assert.Equal("C6=1 C24=1 C42=1", Counts(Row(sheet, "Skin"), 3));
            Assert.Equal("=SUM(D7:D7)", Row(sheet, "Skin tumours")[1]);
        }
    }
}
