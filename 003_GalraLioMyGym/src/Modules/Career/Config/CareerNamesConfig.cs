/*
 * Two name lists, split into male and female, read from the career_names section.
 */
using System.Collections.Generic;

namespace GalraLio.MyGym.Modules.Career.Config
{
    public class CareerNamesConfig
    {
        public List<string> Male { get; set; }
        public List<string> Female { get; set; }
    }
}
