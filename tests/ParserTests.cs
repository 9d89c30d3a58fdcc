/*
 * Checks Parser's line readers on literal lines: the header, tag, data and log lines, the
 * threshold read from a reference file, and the matching of set tags to log entries. One Parser is
 * reused within a test, and each call overwrites the fields it sets. Rejected layouts throw
 * ApplicationException with the message the windows show.
 */
using System;
using System.IO;
using Tester;
using Xunit;

public class ParserTests
{
    [Fact]
    public void HeaderLayoutsByTokenCount()
    {
        var parser = new Parser();
        // A three-token header gives the count, the date and the device.
        parser.firstLine("     2             2026/12/14    UTESTER");
        Assert.Equal(new object[] { 2, "2026/12/14", "UTESTER" }, new object[] { parser.nbStrings, parser.date, parser.device });
        // With six tokens, the last three are rebuilt as month, day and year, and the device is
        // left empty.
        parser.firstLine("3 a b 14 dec. 2026");
        Assert.Equal(new object[] { 3, "dec. 14, 2026", "" }, new object[] { parser.nbStrings, parser.date, parser.device });
        // With seven tokens, the fourth to sixth form the date and the last is the device.
        parser.firstLine("4 a b Mon Dec 14 PTESTER");
        Assert.Equal(new object[] { 4, "Mon Dec 14", "PTESTER" }, new object[] { parser.nbStrings, parser.date, parser.device });
        // Four tokens match no layout, and a null line, as ReadLine returns at end of file,
        // reports an empty file.
        Assert.Equal("Invalid file format!", Assert.Throws<ApplicationException>(() => parser.firstLine("1 2026/12/14 PTESTER extra")).Message);
        Assert.Equal("File is empty!", Assert.Throws<ApplicationException>(() => parser.firstLine(null)).Message);
    }

    /// <summary>
    /// Each row is a tag line with the tag, IR label and one-way flag it must yield. With a leading
    /// T the tag is the second token, and "One way" takes up two trailing tokens.
    /// </summary>
    [Theory]
    [InlineData("T 100", 100, "", false)]
    [InlineData("T 100 IR1", 100, "IR1", false)]
    [InlineData("T 100 O IR2", 100, "IR2", false)]
    [InlineData("T 100 x y", 100, "", true)]
    [InlineData("T 100 a IR1 b c", 100, "IR1", false)]
    [InlineData("T 100 a IR1 b c d", 100, "IR1", true)]
    [InlineData("  36000", 36000, "", false)]
    [InlineData("  36000   IR2", 36000, "IR2", false)]
    [InlineData("  36000     One way", 36000, "", true)]
    [InlineData("  36000   IR1     One way", 36000, "IR1", true)]
    public void TagLineLayouts(string line, int tag, string ir, bool oneWay)
    {
        var parser = new Parser();
        parser.tagLine(line);
        Assert.Equal(new object[] { tag, ir, oneWay }, new object[] { parser.tag, parser.ir, parser.oneWay });
    }

    [Fact]
    public void TagAndDataLinesRejectOtherLayouts()
    {
        var parser = new Parser();
        // Eight tokens, or five that start with the tag, match no layout.
        Assert.Throws<ApplicationException>(() => parser.tagLine("T 100 a b c d e f"));
        Assert.Throws<ApplicationException>(() => parser.tagLine("100 a b c d"));
        // A lone value goes to dataF and sets dataB to -1; two values on a line are rejected.
        parser.dataLine("    12");
        Assert.Equal(new[] { 12, -1 }, new[] { parser.dataF, parser.dataB });
        Assert.Throws<ApplicationException>(() => parser.dataLine("1 2"));
    }

    [Fact]
    public void LogLinesOfTwentyFourOrFortyOneCharacters()
    {
        var parser = new Parser();
        // The first five characters are the tag, and the text after the space, up to the closing
        // period, is the log.
        parser.logLine("36000 LINE TOWR A 01 UC.");
        Assert.Equal(new object[] { 36000, "LINE TOWR A 01 UC" }, new object[] { parser.logTag, parser.log });
        // The 41-character layout carries the longer IDs.
        parser.logLine("  100 LINE-NAME-01 TOWER-000001 A1 01 UC.");
        Assert.Equal("LINE-NAME-01 TOWER-000001 A1 01 UC", parser.log);
        // Without the final period the line has 23 characters and is rejected, as is a non-numeric
        // tag.
        Assert.Throws<ApplicationException>(() => parser.logLine("36000 LINE TOWR A 01 UC"));
        Assert.Throws<ApplicationException>(() => parser.logLine("3600x LINE TOWR A 01 UC."));
        Assert.Throws<ApplicationException>(() => parser.logFirstLine(null));
    }

    [Fact]
    public void ThresholdTakesADecimalComma()
    {
        // The threshold sits on the third line and uses a decimal comma.
        string file = Sessions.Write(Ui.NewFolder(), "t.REF", "header\r\n\r\n     12,5\r\n");
        Assert.Equal(12.5F, Parser.getThreshold(file));
    }

    [Fact]
    public void SetsTakeTheClosestLogWithinFourUnits()
    {
        string folder = Ui.NewFolder();
        string log = Sessions.Log(folder, "S.LOG", "  100 AAAA 0001 A 01 U1.", "  200 BBBB 0002 B 02 U2.", "  300 CCCC 0003 C 03 U3.");
        // Tags 96, 104, 196 and 304 are within four of a log tag and take its ID; 105, 250 and 305
        // are further off and get underscores, so one log entry can name two sets.
        string prn = Sessions.Prn(folder, "S.PRN", "PTESTER", 3, 96, 104, 105, 196, 250, 304, 305);
        string[] ids = new StringTaging(prn, log).getIds();
        Assert.Equal(new[] {
            "1= AAAA 0001 A 01 U1", "2= AAAA 0001 A 01 U1", "3= ____ ____ _ __ __", "4= BBBB 0002 B 02 U2",
            "5= ____ ____ _ __ __", "6= CCCC 0003 C 03 U3", "7= ____ ____ _ __ __" }, ids);

        // No set or no log entry gives no ids.
        Assert.Null(new StringTaging(Sessions.Write(folder, "E.PRN", "     0             2026/12/14    PTESTER\r\n"), log).getIds());
    }
}
