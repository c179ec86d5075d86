using SmartCancerWindows.Forms.CrystalForms;
using Xunit;
using static SmartCancerWindows.Tests.Reports;

namespace SmartCancerWindows.Tests
{
    public class AimagNasologyTests
    {
        // A1 new in Arkhangai, died in the period; A2 new in district 20.1 (column 22); A3 carried
        // over in Bayankhongor; A4 died before the period.
        const string Cases = @"
            INSERT INTO AM5 (RegisterID, ICDCode, AddrAimag, AddrSum, MedeelsenOgnoo, isAM5, IsLost) VALUES
            ('A1', 'C16', '1', '01', '2024-03-05', 1, 0),
            ('A2', 'C16', '20', '1', '2024-04-05', 1, 0),
            ('A3', 'C22', '3', '01', '2019-05-05', 0, 0),
            ('A4', 'C22', '1', '01', '2022-05-05', 1, 0);
            INSERT INTO AM7 (RegisterID, ICD, GerchilsenOgnoo) VALUES ('A1', 'C16', '2024-06-02'), ('A4', 'C22', '2023-06-02');";

        [Fact]
        public void NewCasesCountEachAimagAndDistrict()
        {
            Database(Cases);
            var sheet = Run(new AimagNasology(Begin, End, "Аймаг назалоги - Шинэ өвчлөл"));

            Assert.Equal("C1=1 C22=1", Counts(Row(sheet, "Stomach"), 1));
            Assert.Equal("C1=1", Counts(Row(sheet, "Liver"), 1));
            Assert.Equal("=SUM(C6:AF6)", Row(sheet, "Stomach")[30]);
            Assert.Equal("=SUM(C5:C8)", Row(sheet, "Бүгд: ")[0]);
        }

        [Fact]
        public void DeathsCountThoseInThePeriod()
        {
            Database(Cases);
            var sheet = Run(new AimagNasology(Begin, End, "Аймаг назалоги - Нас баралт"));

            Assert.Equal("C1=1", Counts(Row(sheet, "Stomach"), 1));
            Assert.Equal("", Counts(Row(sheet, "Liver"), 1));
        }

        [Fact]
        public void CarriedOverCountsCasesReportedBefore()
        {
            Database(Cases);
            var sheet = Run(new AimagNasology(Begin, End, "Аймаг назалоги - Өмнөх оны үлдэгдэл"));

            Assert.Equal("", Counts(Row(sheet, "Stomach"), 1));
            Assert.Equal("C3=1", Counts(Row(sheet, "Liver"), 1));
        }
    }
}
