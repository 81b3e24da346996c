/*
 * A mutable pair of a station name and its URL.
 */
namespace StPlayer
{
    public class StationInfo
    {
        public StationInfo(string name, string url)
        {
            Name = name;
            Url = url;
        }

        public string Name { get; set; }
        public string Url { get; set; }
    }
}
