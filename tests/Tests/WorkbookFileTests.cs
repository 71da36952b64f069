extern alias ByteScout;
using System.IO;
using System.Text;
using System.Xml;
using Xunit;
using AlignmentSettings = ByteScout::AlignmentSettings;
using CacheEvents = ByteScout::CacheEvents;
using ChartImage = ByteScout::ChartImage;
using FileFormat = ByteScout::FileFormat;
using VerticalAlignment = ByteScout::VerticalAlignment;
using WidthRecord = ByteScout::WidthRecord;

// Records and settings that a workbook file stores for pictures and cell styles.
public class WorkbookFileTests
{
    [Fact]
    public void PictureWidthRatioOfOneIsStoredAsTheMaximum()
    {
        Assert.Equal(int.MaxValue, new WidthRecord(1.0).Length);
        Assert.Equal(65536, new WidthRecord(0.5).Length);
    }
}
