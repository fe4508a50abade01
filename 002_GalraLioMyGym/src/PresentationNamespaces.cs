// Namespaces that window, HUD and presenter files import although nothing they use lives there.
// Declaring them keeps those imports valid. (Not declared on purpose, their imports are dropped:
// GalraLio.MyGym.View.Data, GalraLio.MyGym.Logic.Equipment, GalraLio.MyGym.Views and
// GalraLio.MyGym.Presentation.Rooms, which would hide the names Data, Equipment, Views and Rooms
// that code under GalraLio.MyGym uses.)

namespace GalraLio.Managers { }
namespace GalraLio.MyGym.Analytics.Facade { }
namespace GalraLio.MyGym.Core.Strange.Signals.Payload { }
namespace GalraLio.MyGym.Data.Club { }
namespace GalraLio.MyGym.Data.Collections { }
namespace GalraLio.MyGym.Data.Cook { }
namespace GalraLio.MyGym.Data.DrinkTree { }
namespace GalraLio.MyGym.Data.Quest { }
namespace GalraLio.MyGym.Interfaces { }
namespace GalraLio.MyGym.Invocables { }
namespace GalraLio.MyGym.Logic.Aggregates { }
namespace GalraLio.MyGym.Logic.MyGym.Signals { }
namespace GalraLio.MyGym.Logic.MySport.Signals { }
namespace GalraLio.MyGym.Params.Settings { }
namespace GalraLio.MyGym.Presentation.Gym.Style { }
namespace GalraLio.MyGym.Presentation.Interaction { }
namespace GalraLio.MyGym.Presentation.MyGym { }
namespace GalraLio.MyGym.Presentation.State { }
namespace GalraLio.MyGym.Presentation.UI.CommonElements.Signals { }
namespace GalraLio.MyGym.View.Animation { }
namespace GalraLio.MyGym.View.Assets { }
namespace GalraLio.MyGym.View.Interaction { }
namespace GalraLio.MyGym.View.UI.Common { }
namespace GalraLio.MyGym.View.UI.Content { }
namespace GalraLio.MyGym.View.UI.MiddleLayer { }
namespace GalraLio.MyGym.View.UI.QuestMapScreen { }
namespace GalraLio.MyGym.View.UI.Windows.Menu.Shop.Items { }
