// Namespaces of the storables that the juice bar imports although nothing it uses lives there
// (the juice and fruit types are in Logic.JuiceBar). Declaring them keeps those imports valid.

namespace GalraLio.MyGym.Logic.Storables.Instances { }
namespace GalraLio.MyGym.Logic.Storables.Resources.Types { }
