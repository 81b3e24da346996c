/*
 * Holds the window position, station list and selection string, defaulting to the origin, an empty
 * list and an empty string.
 */
using System.Collections.Generic;
using System.Drawing;

namespace StPlayer
{
    public class ConfigData
    {
        public ConfigData()
        {
            WinPos = new Point(0, 0);
            StationList = new List<StationInfo>();
            Selected = string.Empty;
        }

        public Point WinPos { get; set; }
        public List<StationInfo> StationList { get; set; }
        public string Selected { get; set; }
    }
}
