// A namespace of the providers that the news message imports although nothing it uses lives
// there. Declaring it keeps that import valid.

namespace GalraLio.MyGym.Logic.Providers.Impl { }
