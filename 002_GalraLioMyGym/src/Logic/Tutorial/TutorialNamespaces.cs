// Namespaces of the tutorials that some files import although nothing they use lives there.
// Declaring them keeps those imports valid.

namespace GalraLio.MyGym.Core.Tutorial { }
namespace GalraLio.MyGym.Logic.Rooms.Tutorial { }
namespace GalraLio.MyGym.Logic.TutorialSteps.Signaling { }
namespace GalraLio.MyGym.Presentation.Tutorial.Steps { }
