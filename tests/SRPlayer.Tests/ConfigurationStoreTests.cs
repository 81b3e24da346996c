using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace StPlayer.Tests;

public class ConfigurationStoreTests {
    private readonly string folder = Ui.TempFolder();

    [Fact]
    public void SavedConfigurationLoadsBackAsUtf8WithBomAndCrlf()
    {
        string path = Path.Combine(folder, SupportClass.ConfigFileName);
        ConfigData data = new() {
            WinPos = new Point(40, 50),
            StationList = new List<StationInfo> { new(" Jazz ", " http://127.0.0.1/jazz.mp3 ") },
            Selected = "jazz"
        };

        new ConfigurationStore(path).Save(data, out string? saveNotice);
        ConfigData loaded = new ConfigurationStore(path).Load(out string? loadNotice);

        Assert.Null(saveNotice);
        Assert.Null(loadNotice);
        Assert.Equal(new Point(40, 50), loaded.WinPos);
        StationInfo station = Assert.Single(loaded.StationList);
        Assert.Equal(("Jazz", "http://127.0.0.1/jazz.mp3"), (station.Name, station.Url));
        Assert.Equal("jazz", loaded.Selected);
        byte[] bytes = File.ReadAllBytes(path);
        Assert.Equal(Encoding.UTF8.GetPreamble(), bytes.Take(3));
        string text = Encoding.UTF8.GetString(bytes, 3, bytes.Length - 3);
        Assert.EndsWith("}\r\n", text);
        Assert.DoesNotContain("\n", text.Replace("\r\n", ""));
    }

    [Fact]
    public void MalformedFileGivesEmptyListAndNotice()
    {
        string path = Path.Combine(folder, SupportClass.ConfigFileName);
        File.WriteAllText(path, "{ \"StationList\": [");

        ConfigData loaded = new ConfigurationStore(path).Load(out string? notice);

        Assert.Empty(loaded.StationList);
        Assert.StartsWith("The configuration could not be loaded", notice);
    }

    [Fact]
    public void DuplicateNamesBadAddressesAndUnknownSelectionAreDroppedWithNotice()
    {
        string path = Path.Combine(folder, SupportClass.ConfigFileName);
        File.WriteAllText(path, "{ \"StationList\": [ { \"Name\": \"Jazz\", \"Url\": \"https://a.example/j\" },"
            + " { \"Name\": \" jazz \", \"Url\": \"http://b.example/j\" }, { \"Name\": \"Ftp\", \"Url\": \"ftp://c.example/f\" },"
            + " { \"Name\": \" \", \"Url\": \"http://d.example/\" }, null ], \"Selected\": \"Ftp\" }");

        ConfigData loaded = new ConfigurationStore(path).Load(out string? notice);

        Assert.Equal("Jazz", Assert.Single(loaded.StationList).Name);
        Assert.Equal(string.Empty, loaded.Selected);
        Assert.Equal("Invalid or duplicate stations were omitted from the configuration.", notice);
    }

    [Fact]
    public void SaveFallsBackToTheUserFolderWhenThePortablePathCannotBeWritten()
    {
        // A file stands where the portable folder should be, so the folder cannot be created.
        string blocked = Path.Combine(folder, "portable");
        File.WriteAllText(blocked, "");
        string fallback = Path.Combine(folder, "user", SupportClass.ConfigFileName);
        ConfigurationStore store = new(Path.Combine(blocked, SupportClass.ConfigFileName), fallback);

        store.Save(new ConfigData { Selected = "" }, out string? notice);

        Assert.Equal(fallback, store.ActivePath);
        Assert.True(File.Exists(fallback));
        Assert.StartsWith("Settings were saved in the user folder", notice);
        // A later store finds the fallback file first.
        ConfigurationStore later = new(Path.Combine(folder, "other", SupportClass.ConfigFileName), fallback);
        later.Load(out _);
        Assert.Equal(fallback, later.ActivePath);
    }
}
