/*
 * One entry of the service's update list, filled from JSON by property name.
 */
namespace Updater
{
    public class UpdateModel
    {
        public int id { get; set; }
        public string version { get; set; }
        public string release_date { get; set; }
        public string note { get; set; }
    }
}
