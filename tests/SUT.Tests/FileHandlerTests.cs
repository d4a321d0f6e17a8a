using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using App;
using FileHandler;
using Priority = FileHandler.Priority;
using Xunit;

namespace SUT.Tests
{
    public class FileHandlerTests
    {
        private static readonly Encoding Ansi = CodePagesEncodingProvider.Instance.GetEncoding(1252);

        // Little-endian table 12: ID UINT16, NAME STRING[6], VALUE DINT32; header of 3 rows of 12 bytes
        private const string Vbn12 = "010C00030003" + "07000200024944" + "1000060004" + "4E414D45" + "04000400055641" + "4C5545" + "00000000"
            + "0100" + "5641434F4E00" + "38FFFFFF"
            + "0200" + "414200000000" + "00000100";

        private const string Vdb =
            "\\$TABLE\tFILES\t0\nFILENAME\tPATH\tATTRIB\tKEY\tPREHOOK\tACTION\tPOSTHOOK\napp.bin\t/flash\tR\t1\t\t2\t\n"
            + "\\$TABLE\tCOMPONENTS\t0\nPATH\tOR\tSELECTION\nMOD2\t1\tA\n"
            + "\\$TABLE\tRULES\t0\nNR\tSYMBOL\tVALUE\tMIN\tMAX\tMSG\tNOT\tOR\tACTION\n"
            + "M2\tDTYPE\t5\t\t\tWrong type\t0\t0\t1\nM1\tMCODE\tABC\t\t\tWrong drive\t0\t0\t1\nF-1\tSWVER\t\t5\t9\tToo old\t1\t0\t0\n"
            + "\\$TABLE\tDEFS\t0\nSYMBOL\tVALUE\nPKGNAME\tPaquet café\nPROTOCOL\tMBOOT,HMI\nDESCFILE\tnotes.txt";

        private static string MakeVcx()
        {
            VCGIdentification identification = new VCGIdentification { MCode = "ABC", DeviceType = 5, ApplicationID = "APP1" };
            identification.ModuleFolderList.Add(new ModuleFolderPair(Priority.Normal, "MOD1"));
            identification.ModuleFolderList.Add(new ModuleFolderPair(Priority.High, "MOD2"));
            StringWriter xml = new StringWriter();
            new XmlSerializer(typeof(VCGIdentification)).Serialize(xml, identification);

            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vcx");
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                Add(zip, "IdentificationInfo.xml", Encoding.UTF8.GetBytes(xml.ToString()));
                Add(zip, "MOD1/12.vbn", Convert.FromHexString(Vbn12));
                Add(zip, "MOD2/content.vdb", Ansi.GetBytes(Vdb));
            }
            return path;
        }

        private static void Add(ZipArchive zip, string name, byte[] data)
        {
            using (Stream stream = zip.CreateEntry(name).Open())
                stream.Write(data, 0, data.Length);
        }

        private static void AssertContent(VCG vcg)
        {
            ContentVDB content = new ContentVDB((VDBFile)vcg.GetFile("MOD2", "content"));
            Assert.Equal("Paquet café", content.PackageName);
            Assert.Equal(ContentVDB.Protocol.MBOOT_HMI, content.UsedProtocol);
            Assert.Equal("app.bin", content.Files.Single().Name);
            Assert.True(content.Packages.Single().Optional);
            FileHandler.Rule packageRule = content.GetRules(1, false).Single();
            Assert.Equal("MCODE", packageRule.Symbol);
            Assert.Equal(1, packageRule.Action);
            Assert.Equal("DTYPE", content.GetRulesAfter(1, false).Single().Symbol);   // listed before rule 1
            FileHandler.Rule preLoaderRule = content.GetPreLoaderFileRules().Single();
            Assert.Equal("SWVER", preLoaderRule.Symbol);
            Assert.Equal("5", preLoaderRule.Min);
            Assert.True(preLoaderRule.Inverse);
        }

        [Fact]
        public void PackageOpensWithIdentificationTablesAndRules()
        {
            string path = MakeVcx();
            try
            {
                VCG vcg = new VCG(path);
                Assert.Equal("ABC", vcg.IdentificationInfo.MCode);
                Assert.Equal((ushort)5, vcg.IdentificationInfo.DeviceType);
                Assert.Equal("MOD2", vcg.IdentificationInfo.GetFolder(Priority.High));
                Assert.Equal(new[] { "MOD1", "MOD2" }, vcg.Files.Keys.OrderBy(k => k));

                DataTable table = ((VBNFile)vcg.GetFile("MOD1", "12")).AsDataTable;
                Assert.Equal(new[] { "ID", "NAME", "VALUE" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(new object[] { "1", "VACON", "-200" }, table.Rows[0].ItemArray);
                Assert.Equal(new object[] { "2", "AB", "65536" }, table.Rows[1].ItemArray);

                AssertContent(vcg);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void FileAddedAndSavedUnderARelativeNameReopens()
        {
            string path = MakeVcx();
            string saved = Guid.NewGuid() + ".vcx";
            try
            {
                VCG vcg = new VCG(path);
                byte[] vbn = Convert.FromHexString(Vbn12);
                vcg.AddFile("MOD3", "13", new VBNFile(13, vbn));
                vcg.SaveFileToPath(saved);

                VCG reopened = new VCG(saved);
                Assert.Equal(3, reopened.FileCount);
                Assert.Equal("ABC", reopened.IdentificationInfo.MCode);
                Assert.Equal(vbn, reopened.GetFile("MOD3", "13").GetAsBinary());
                Assert.Equal(vbn, reopened.GetFile("MOD1", "12").GetAsBinary());
                AssertContent(reopened);
            }
            finally
            {
                File.Delete(path);
                File.Delete(saved);
            }
        }

        [Fact]
        public void EncryptedVdbReadsWithItsPassword()
        {
            const string password = "00112233445566778899AABBCCDDEEFF0123456789ABCDEF0123456789ABCDEF";
            Aes master = Aes.Create();
            master.Key = Convert.FromHexString("2C4955C27F7F48EC773BAAF8FA374108061156D24538D2F630E64D8BB55A9D73");
            Aes aes = Aes.Create();
            aes.Key = master.EncryptEcb(Convert.FromHexString(password), PaddingMode.None);
            byte[] encrypted = aes.EncryptEcb(Ansi.GetBytes(Vdb), PaddingMode.PKCS7);

            EncryptedStreamReader reader = new EncryptedStreamReader(new MemoryStream(encrypted), password, "content.vdb");
            Assert.Equal(new[] { "FILES", "COMPONENTS", "RULES", "DEFS" }, reader.Data.Tables.Cast<DataTable>().Select(t => t.TableName));
            Assert.Equal("Paquet café", reader.Data.Tables["DEFS"].Rows[0]["VALUE"]);
        }
    }
}
