/*
 * Plain holder for a version string, a URL and descriptive text.
 */
namespace Robot.Framework.Entities
{
    public class UpdateInfo
    {
        public string Ver { get; set; }

        public string Url { get; set; }

        public string Info { get; set; }
    }
}
