using System.Windows.Forms;
using Xunit;

namespace StPlayer.Tests;

public class AboutFormTests {
    [Fact]
    public void ShowsTheAssemblyDetailsAndTheLogo()
    {
        using AboutForm about = new();

        Assert.Equal("Streaming Radio Player", Ui.Find<Label>(about, "BrandLabel").Text);
        Assert.Equal("Versión 1.0.0", Ui.Find<Label>(about, "VersionLabel").Text);
        Assert.Equal("Games graphics and media", Ui.Find<Label>(about, "CompanyLabel").Text);
        Assert.Equal("Games graphics and media", Ui.Find<Label>(about, "AuthorLabel").Text);
        Assert.Equal("© 2026 Games graphics and media", Ui.Find<Label>(about, "CopyrightLabel").Text);
        Assert.Equal(new System.Drawing.Size(120, 120), Ui.Find<PictureBox>(about, "LogoPicture").Image.Size);
    }
}
