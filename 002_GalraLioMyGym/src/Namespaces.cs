// Helper namespaces of the game's base layer that some files import although nothing they use
// lives there (the types they need are elsewhere). Declaring them keeps those imports valid.

namespace GalraLio.MyGym.Core.Extensions { }
namespace GalraLio.MyGym.Core.Extensions.Unity { }
namespace GalraLio.MyGym.Core.Extenxions { }
namespace GalraLio.MyGym.Core.HelperClasses { }
namespace GalraLio.MyGym.Core.Logging { }
namespace GalraLio.MyGym.Core.Tools { }
namespace GalraLio.MyGym.Core.Utils.Commands.CommandExecutioner { }
namespace GalraLio.MyGym.Core.Utils.Serialization { }
namespace GalraLio.MyGym.Data.Extensions { }
namespace GalraLio.MyGym.Legacy.DataTypes.Extensions { }
namespace GalraLio.MyGym.Logic.Extensions { }
namespace GalraLio.MyGym.Logic.Quests.Utils { }
namespace GalraLio.MyGym.Logic.Utils { }
namespace GalraLio.MyGym.Modules.Utils.WindowsController { }
namespace GalraLio.MyGym.Presentation.UI.CommonElements.Extensions { }
namespace GalraLio.MyGym.Presentation.Utils { }
namespace GalraLio.MyGym.Utils.Extensions { }
namespace GalraLio.MyGym.Utils.Unity { }
namespace GalraLio.MyGym.View.Tools { }
namespace GalraLio.MyGym.View.UI.Extensions { }
namespace GalraLio.MyGym.View.Utils { }
namespace GalraLio.TheArtOfBlatant.Extension { }
namespace GalraLio.TheArtOfCSharp.Collection { }
namespace GalraLio.TheArtOfCSharp.Extension { }
namespace GalraLio.TheArtOfUnity.Extensions.Found { }
namespace GalraLio.Tools.Logging { }
namespace MyGym.Lib.Core { }
namespace CoreLib { }
