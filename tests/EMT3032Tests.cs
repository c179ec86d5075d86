using System;
using SmartCancerWindows.Forms.CrystalForms;
using Xunit;
using static SmartCancerWindows.Tests.Reports;

namespace SmartCancerWindows.Tests
{
    public class EMT3032Tests
    {
        // D1 (47 years old, lived 2 years: 3 less a day) died in Arkhangai; D2 (44) in
        // Bayankhongor; D3 died before the period; D4 is lost.
        static readonly string Cases = string.Format(@"
            INSERT INTO AM5 (RegisterID, ICDCode, AddrAimag, AddrSum, Gender, Birthdate, OnoshDate, IsLost) VALUES
            ('D1', 'C16', '1', '01', '1', '{0}', '2021-06-01', 0),
            ('D2', 'C22', '3', '01', '2', '{1}', '2024-01-10', 0),
            ('D3', 'C16', '1', '01', '1', '{0}', '2021-06-01', 0),
            ('D4', 'C16', '3', '01', '1', '{0}', '2021-06-01', 1);
            INSERT INTO AM7 (RegisterID, ICD, GerchilsenOgnoo, NasBarsanOgnoo) VALUES
            ('D1', 'C16', '2024-06-02', '2024-05-31'), ('D2', 'C22', '2024-03-02', '2024-03-01'),
            ('D3', 'C16', '2023-06-02', '2023-05-31'), ('D4', 'C16', '2024-06-02', '2024-05-31');",
            DateTime.Today.AddYears(-47).AddDays(-1).ToString("yyyy-MM-dd"), DateTime.Today.AddYears(-45).AddDays(1).ToString("yyyy-MM-dd"));

        [Fact]
        public void ByAimagCountsDeathsBySexAgeAndYearsLived()
        {
            Database(Cases);
            var sheet = Run(new EMT3032(Begin, End, "0", "Аймгаар"));

            // C5, C6 by sex; C24 women of 40-44, C25 men of 45-49; C39 lived up to a year, C40 two.
            Assert.Equal("C5=1 C25=1 C40=1", Counts(Row(sheet, "Arkhangai"), 4));
            Assert.Equal("C6=1 C24=1 C39=1", Counts(Row(sheet, "Bayankhongor"), 4));
            Assert.Equal("=SUM(C10:C10)", Row(sheet, "Centre")[0]);
            // The 75< band's sex labels, AJ4 and AK4.
            Assert.Equal("1 2", sheet.Cells[4, 36].Value + " " + sheet.Cells[4, 37].Value);
        }

        [Fact]
        public void ByDiseaseTakesTheAimagsDeaths()
        {
            Database(Cases);
            var sheet = Run(new EMT3032(Begin, End, "3", "Өвчнөөр"));

            Assert.Equal("", Counts(Row(sheet, "Stomach"), 4));
            Assert.Equal("C6=1 C24=1 C39=1", Counts(Row(sheet, "Liver"), 4));
            Assert.Equal("=SUM(C7:C8)", Row(sheet, "Digestive")[0]);
        }
    }
}
