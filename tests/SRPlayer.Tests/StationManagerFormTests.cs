/*
 * Drives StationManagerForm directly over a two-station list. It checks the validation messages
 * shown on save, adding and editing, the confirmation before removal, and the results of Aplicar
 * and Cancelar. It also checks that the form works on its own list, since neither outcome changes
 * the list passed in.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace StPlayer.Tests;

public class StationManagerFormTests {
    /// <summary>
    /// A new list per test instance; each test passes it and one of its entries as the starting
    /// selection.
    /// </summary>
    private readonly List<StationInfo> stations = new() { new("Jazz", "http://127.0.0.1/jazz"), new("Rock", "http://127.0.0.1/rock") };

    private static void Type(Form manager, string name, string url)
    {
        Ui.Find<TextBox>(manager, "NameText").Text = name;
        Ui.Find<TextBox>(manager, "UrlText").Text = url;
    }

    /// <summary>
    /// Returns the validation label after the save click, where both errors and the success message
    /// appear.
    /// </summary>
    private static string Save(Form manager)
    {
        Ui.Click(manager, "SaveBt");
        return Ui.Find<Label>(manager, "ValidationLabel").Text;
    }

    [Fact]
    public void AddAndEditValidateNameAndAddressThenApply()
    {
        using StationManagerForm manager = new(stations, stations[1]);
        manager.Show();

        Ui.Click(manager, "NewBt");
        // A blank name fails first, then a non-HTTP scheme, then a name that differs from Rock
        // only in case; the padded name is then accepted and stored trimmed.
        Type(manager, "  ", "http://127.0.0.1/blues");
        Assert.Equal("Escribe un nombre para la emisora.", Save(manager));
        Type(manager, "Blues", "ftp://127.0.0.1/blues");
        Assert.Equal("Ingresa una URL de audio HTTP o HTTPS válida.", Save(manager));
        Type(manager, "rock", "http://127.0.0.1/blues");
        Assert.Equal("Ya existe una emisora con ese nombre.", Save(manager));
        Type(manager, " Blues ", "http://127.0.0.1/blues");
        Assert.StartsWith("Emisora agregada.", Save(manager));
        // A newly added station becomes the selection.
        Assert.Equal("Blues", manager.SelectedStation.Name);

        // Typed but unsaved edits of the selected station are saved by Aplicar.
        Type(manager, "Blues FM", "https://127.0.0.1/blues");
        Ui.Click(manager, "ApplyBt");

        Assert.Equal(DialogResult.OK, manager.DialogResult);
        // The form's list has the edited name, while the caller's list still holds only its
        // original two stations.
        Assert.Equal(new[] { "Blues FM", "Jazz", "Rock" }, manager.Stations.Select(station => station.Name));
        Assert.Equal("https://127.0.0.1/blues", manager.SelectedStation.Url);
        Assert.Equal(new[] { "Jazz", "Rock" }, stations.Select(station => station.Name));
    }

    [Fact]
    public void RemoveAsksFirstAndCancelLeavesTheCallersStationsAlone()
    {
        using StationManagerForm manager = new(stations, stations[0]);
        manager.Show();

        // Answering No keeps both stations.
        Ui.WhenShown<GraphiteMessageDialog>(dialog => Ui.ClickText(dialog, "No"));
        Ui.Click(manager, "RemoveBt");
        Assert.Equal(2, manager.Stations.Count);

        Ui.WhenShown<GraphiteMessageDialog>(dialog => Ui.ClickText(dialog, "Sí"));
        Ui.Click(manager, "RemoveBt");
        // Removing the selected Jazz moves the selection to the remaining Rock.
        Assert.Equal("Rock", Assert.Single(manager.Stations).Name);
        Assert.Equal("Rock", manager.SelectedStation.Name);

        // Cancelling after a removal and an edit leaves the caller's entries and their URLs as
        // they were.
        Type(manager, "Rock", "http://127.0.0.1/other");
        Ui.Click(manager, "CancelBt");

        Assert.Equal(DialogResult.Cancel, manager.DialogResult);
        Assert.Equal("http://127.0.0.1/rock", stations[1].Url);
        Assert.Equal(2, stations.Count);
    }
}
