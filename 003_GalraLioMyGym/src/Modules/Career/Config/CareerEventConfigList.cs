/*
 * Wrapper holding the event entries that CareerCenter turns into CareerEvent objects.
 */
using System.Collections.Generic;

namespace GalraLio.MyGym.Modules.Career.Config
{
    public class CareerEventConfigList
    {
        public List<CareerEventConfig> Items { get; set; }
    }
}
