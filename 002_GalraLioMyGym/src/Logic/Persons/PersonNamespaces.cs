// Namespaces of the persons module that some files import although nothing they use lives there
// (the types they need are elsewhere). Declaring them keeps those imports valid.

namespace GalraLio.MyGym.Data.Person.Worker { }
namespace GalraLio.MyGym.Legacy.Persons.Instances { }
namespace GalraLio.MyGym.Legacy.Persons.Visitors.Facade { }
namespace GalraLio.MyGym.Logic.Persons.Info { }
namespace GalraLio.MyGym.Logic.Persons.PersonBehaviorLogic { }
namespace GalraLio.MyGym.Logic.Persons.Visitor.PersonStates { }
namespace GalraLio.MyGym.Logic.Persons.Visitor.PersonStates.PersonBestState { }
namespace GalraLio.MyGym.View.Actors.OverheadUI { }
