using System.IO;
using ElveRo.PG5;
using ElveRo.PG5.DBBuilder;
using ElveRo.PG5.DBxBinaryReaders;
using ElveRo.PG5.DynamicMediaAllocation;
using ElveRo.PG5.SNetConfigReading;
using ElveRo.PG5.SymbolDefinitionBuilder;
using Xunit;

namespace ElveRo.Tests.PG5Lib
{
    /// <summary>DB source text, DBx reading, S-Net configuration, media allocation and assembly attributes.</summary>
    public class ServiceTests
    {
        [Fact]
        public void AssemblyAttributesGiveTheAssemblysVersion()
        {
            Assert.Equal(typeof(AssemblyAttributes).Assembly.GetName().Version.ToString(), new AssemblyAttributes(typeof(AssemblyAttributes)).Version);
        }

        [Fact]
        public void DBSourceBuilderWritesTheDBText()
        {
            DBSourceBuilder db = new DBSourceBuilder(4000, true, "IO configuration");
            db.AddWord(2, "version");
            db.AddDWord(0x1234, "flags", true);
            db.AddMedia(SymbolType.Register, 100, "first register");
            db.AddString("abc");

            Assert.Equal("; IO configuration\r\nDBX 4000\r\n@2: 2               ; version\r\n@4: 01234H          ; flags\r\n" +
                "@4: R 100           ; first register\r\n@4: \"abc\"\r\nEDBX\r\n", db.GetDb());
            Assert.Equal(14, db.Size);
        }

        [Fact]
        public void DBxBinaryReaderReadsBigEndian()
        {
            using (DBxBinaryReader reader = new DBxBinaryReader(new MemoryStream(new byte[] { 0x12, 0x34, 0x00, 0x01, 0x02, 0x03, 0xFF, 0xFE })))
            {
                Assert.Equal(8, reader.StreamLength);
                Assert.Equal(0x1234, reader.ReadUInt16());
                Assert.Equal(0x00010203u, reader.ReadUInt32());
                Assert.Equal(-2, reader.ReadInt16());
            }
        }

        [Fact]
        public void SNetConfigReaderReadsBusMasterAndSlaves()
        {
            string sDir = PG5.TempDir();
            File.WriteAllText(Path.Combine(sDir, "line1.txt"),
                "[Network]\r\nPath=line1\r\nNumSlaves=1\r\n" +
                "[BusSettings]\r\nProfile=1\r\nBaudRate=5\r\nSlotTime=300\r\nMinTsdr=11\r\nMaxTsdr=150\r\nQuietTime=0\r\nSetupTime=1\r\nGAP=10\r\nHSA=126\r\nRetries=1\r\nDefWatchDog=200\r\n" +
                "[Master]\r\nPath=master\r\nAddress=0\r\nName=Master\r\nModelName=PCD3.M5540\r\nDevFile=master.saiadev\r\nBmpFile=pcd3.bmp\r\nIdentNumber=0x0B01\r\n" +
                "[Slave0]\r\nPath=slave\r\nAddress=3\r\nName=Remote IO\r\nModelName=PCD3.T760\r\nDevFile=slave.saiadev\r\nBmpFile=t760.bmp\r\nIdentNumber=0x0B02\r\nWatchdog=400\r\nNumPlugins=2\r\n");

            SNetConfigReader reader = new SNetConfigReader();
            Assert.True(reader.Read(Path.Combine(sDir, "line1.snet")));
            Assert.Equal(1, reader.BusSettings.iProfile);
            Assert.Equal(126, reader.BusSettings.iHSA);
            Assert.Equal("PCD3.M5540", reader.Master.sModelName);
            SNetConfigReader.Device slave = Assert.Single(reader.SlaveList);
            Assert.Equal(3, slave.iAddress);
            Assert.Equal(2, slave.iNumPlugins);

            // a slave section missing from the file refuses the whole file
            File.WriteAllText(Path.Combine(sDir, "line2.txt"), File.ReadAllText(Path.Combine(sDir, "line1.txt")).Replace("NumSlaves=1", "NumSlaves=2"));
            Assert.False(new SNetConfigReader().Read(Path.Combine(sDir, "line2.snet")));
        }

        [Fact]
        public void MediasAllocationParsesAndChecksOverlaps()
        {
            const string sAllocation = "FirstRegister=0;LastRegister=4095;FirstText=0;LastText=3999;FirstDB=4000;LastDB=7999;" +
                "FirstRAMText=8000;LastRAMText=8099;FirstRAMDB=8100;LastRAMDB=8199;LastTimer=99;TimerTimebase=100;FirstTimer=0;LastTimer=99;" +
                "FirstCounter=100;LastCounter=1599;HasVolatileFlags=1;LastVolatileFlag=4095;FirstVolatileFlag=0;LastVolatileFlag=4095;FirstFlag=4096;LastFlag=8191";

            MediasAllocation medias = MediasAllocation.Parse(sAllocation);
            Assert.Equal(sAllocation, medias.ToString());
            Assert.Equal(MediasValidationResults.Medias_Ok, medias.CheckMediasDependences());
            Assert.Equal(4000, medias.DataBlocks.Values.FirstValue);

            Assert.Equal(MediasValidationResults.DBsOverlappTexts, MediasAllocation.Parse(sAllocation.Replace("FirstDB=4000", "FirstDB=3000")).CheckMediasDependences());
            Assert.Equal(MediasValidationResults.CountersOverlappLastTimer, MediasAllocation.Parse(sAllocation.Replace("FirstCounter=100", "FirstCounter=50")).CheckMediasDependences());
            Assert.Null(MediasAllocation.Parse("FirstRegister=0;LastRegister=4095"));
        }
    }
}
