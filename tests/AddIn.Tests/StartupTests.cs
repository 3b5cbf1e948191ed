/*
 * Checks, through the AddInFixture shared by the AddIn collection, that add-in startup wrote its
 * config, XML, version, language and web resource files under the fixture's bin folder and set
 * OTAStatus to 1.
 */
using System.IO;
using OutlookAddInApp4LegalV._1._0._0;
using Xunit;

[Collection("AddIn")]
public class StartupTests
{
    private readonly AddInFixture f;
    public StartupTests(AddInFixture f) => this.f = f;

    [Fact]
    public void StartCreatesWorkingFilesAndSetsOTAStatus()
    {
        // Slashes become backslashes and leading backslashes are dropped on both sides, so only
        // the path text is compared.
        Assert.StartsWith(Path.Combine(AddInFixture.Bin, "Outlook_To_App4Legal").Replace('/', '\\').TrimStart('\\'), ThisAddIn.pathConfigFile.TrimStart('\\'));
        foreach (string file in new[] { ThisAddIn.pathConfigFile, ThisAddIn.pathXMLFile, ThisAddIn.pathXMLCredentals, ThisAddIn.Versions, ThisAddIn.pathXMLSettingsApp, ThisAddIn.langpath + "French.resx", ThisAddIn.WebResourcePath + "\\aui\\images\\defaultProfile.png" })
            Assert.True(File.Exists(file), file);
        Assert.True(Directory.Exists(ThisAddIn.WebResourcePath + "\\forms"));
        Assert.Equal("1", XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "OTAStatus", false));
        Assert.NotNull(ThisAddIn.r);
    }
}
