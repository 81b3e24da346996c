/*
 * Loads and saves the settings as JSON at a primary path, with an optional fallback path. Load
 * moves to the fallback whenever a file exists there. It returns defaults when no file exists, and
 * it turns read or parse failures into a notice instead of an exception. Both directions pass
 * through Normalize, which drops bad or duplicate stations and clears a selection that matches no
 * station. Save writes a temp file and swaps it in. On an IO or access error it moves ActivePath
 * to the fallback once and retries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace StPlayer;

internal sealed class ConfigurationStore {
    private readonly string fallbackPath;

    public string ActivePath { get; private set; }

    public ConfigurationStore(string path, string? fallbackPath = null)
    {
        ActivePath = Path.GetFullPath(path);
        // Null means there is no fallback, and UseFallback then always declines.
        this.fallbackPath = fallbackPath is null ? null : Path.GetFullPath(fallbackPath);
    }

    public ConfigData Load(out string? notice)
    {
        notice = null;
        // A file at the fallback takes precedence over the primary path, so settings that Save
        // redirected there are read back.
        if (fallbackPath is not null && File.Exists(fallbackPath)) {
            ActivePath = fallbackPath;
        }
        if (!File.Exists(ActivePath)) {
            return new ConfigData();
        }

        try {
            return Read(ActivePath, out notice);
        }
        catch (Exception ex) when (IsConfigurationError(ex)) {
            System.Diagnostics.Trace.TraceError(ex.ToString());
            // Only exceptions accepted by IsConfigurationError are caught here; any other
            // exception propagates to the caller.
            notice = "The configuration could not be loaded: " + ex.Message
                + "\r\nThe player will start with an empty station list.";
            return new ConfigData();
        }
    }

    public void Save(ConfigData data, out string? notice)
    {
        notice = null;
        // Normalizing before writing means invalid entries are never saved. The repair notice is
        // discarded here.
        ConfigData normalized = Normalize(data, out _);
        try {
            SaveAtomic(normalized);
        }
        catch (Exception ex) when ((ex is IOException || ex is UnauthorizedAccessException) && UseFallback()) {
            System.Diagnostics.Trace.TraceError(ex.ToString());
            SaveAtomic(normalized);
            notice = "Settings were saved in the user folder because the portable folder could not be updated.\r\n"
                + ActivePath;
        }
    }

    private static ConfigData Read(string path, out string? notice)
    {
        string json = File.ReadAllText(path, Encoding.UTF8);
        ConfigData data = JsonConvert.DeserializeObject<ConfigData>(json)
            ?? throw new JsonSerializationException("The configuration is empty.");
        return Normalize(data, out notice);
    }

    internal static bool TryGetStationUri(string? value, out Uri? uri)
    {
        // Accepts only absolute http or https URIs after trimming. A relative path or an ftp
        // address is rejected and sets uri to null.
        if (Uri.TryCreate(value?.Trim(), UriKind.Absolute, out uri)
            && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)) {
            return true;
        }
        uri = null;
        return false;
    }

    private static ConfigData Normalize(ConfigData data, out string? notice)
    {
        // A missing list or a missing selection counts as a repair, so the notice is shown.
        bool repaired = data.StationList is null || data.Selected is null;
        HashSet<string> names = new(StringComparer.OrdinalIgnoreCase);
        List<StationInfo> stations = new();
        foreach (StationInfo station in data.StationList ?? new List<StationInfo>()) {
            if (station is null || string.IsNullOrWhiteSpace(station.Name) || !TryGetStationUri(station.Url, out _)
                || !names.Add(station.Name.Trim())) {
                repaired = true;
                continue;
            }
            stations.Add(new StationInfo(station.Name.Trim(), station.Url!.Trim()));
        }

        string selected = data.Selected ?? string.Empty;
        // The selection is not trimmed before lookup, so " Jazz" does not match the stored "Jazz"
        // and is cleared.
        if (selected.Length > 0 && !names.Contains(selected)) {
            selected = string.Empty;
            repaired = true;
        }

        notice = repaired ? "Invalid or duplicate stations were omitted from the configuration." : null;
        return new ConfigData {
            WinPos = data.WinPos,
            StationList = stations,
            Selected = selected
        };
    }

    private bool UseFallback()
    {
        // Declines when there is no fallback or when the path is already the fallback, which
        // allows only one retry.
        if (fallbackPath is null || string.Equals(ActivePath, fallbackPath, StringComparison.OrdinalIgnoreCase)) {
            return false;
        }
        ActivePath = fallbackPath;
        return true;
    }

    private void SaveAtomic(ConfigData data)
    {
        string directory = Path.GetDirectoryName(ActivePath)!;
        Directory.CreateDirectory(directory);
        // The temp file goes in the target directory so that Replace and Move stay on one volume.
        // A GUID name with CreateNew avoids overwriting an existing file.
        string tempPath = Path.Combine(directory, ".SRPlayer-settings-" + Guid.NewGuid().ToString("N") + ".tmp");
        try {
            // Forces CRLF line endings and ends the text with exactly one CRLF.
            string json = JsonConvert.SerializeObject(data, Formatting.Indented).Replace(Environment.NewLine, "\r\n")
                + "\r\n";
            using (FileStream stream = new(tempPath, FileMode.CreateNew, FileAccess.Write, FileShare.None)) {
                byte[] preamble = Encoding.UTF8.GetPreamble();
                byte[] body = Encoding.UTF8.GetBytes(json);
                stream.Write(preamble, 0, preamble.Length);
                stream.Write(body, 0, body.Length);
                // Flush(true) pushes the bytes to disk before the file swap.
                stream.Flush(true);
            }

            if (File.Exists(ActivePath)) {
                // Swaps the new contents in without keeping a backup; Move covers the case where
                // no file exists yet.
                File.Replace(tempPath, ActivePath, null);
            } else {
                File.Move(tempPath, ActivePath);
            }
        }
        finally {
            try {
                // After a successful swap the temp file is already gone, so this only cleans up
                // after a failure. Cleanup errors are logged rather than thrown, so the original
                // exception survives.
                if (File.Exists(tempPath)) {
                    File.Delete(tempPath);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) {
                System.Diagnostics.Trace.TraceError(ex.ToString());
            }
        }
    }

    private static bool IsConfigurationError(Exception ex)
        => ex is IOException || ex is UnauthorizedAccessException || ex is JsonException || ex is ArgumentException;
}
