/*
 * Wrapper holding the equipment entries that CareerConfig searches by Id.
 */
using System.Collections.Generic;

namespace GalraLio.MyGym.Modules.Career.Config
{
    public class CareerEquipConfigList
    {
        public List<CareerEquipConfig> Equips { get; set; }
    }
}
