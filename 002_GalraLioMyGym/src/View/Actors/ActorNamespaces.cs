// Namespaces the character actor imports although nothing it uses lives there (the types it
// needs are elsewhere). Declaring them keeps those imports valid.

namespace GalraLio.MyGym.Data.Timelines { }
namespace MyGym.Utils.LeanTweenExt { }
