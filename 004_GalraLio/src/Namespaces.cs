// Namespaces the persona module imports although nothing it uses lives there (the types it
// needs are elsewhere). Declaring them keeps those imports valid.

namespace GalraLio.MyGym.Core.ActivityMessaging { }
namespace GalraLio.MyGym.Core.Messages.Activity { }
namespace GalraLio.MyGym.Core.Messages.Commands { }
namespace GalraLio.MyGym.Core.StateMachine { }
namespace GalraLio.MyGym.Lobby { }
namespace GalraLio.MyGym.Messages { }
namespace MyGym.Logic.Common { }
namespace MyGym.Logic.Person { }
namespace MyGym.Streaming { }
namespace MyGym.View.Actors { }
namespace MyGym.View.UI.OverheadUI { }
