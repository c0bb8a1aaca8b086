// Stand-in for SDK and game namespaces that src only imports (`using`) and never uses; an empty
// namespace declaration does not satisfy `using`, so each holds one unused internal placeholder type.
namespace Uniject { internal static class Placeholder { } }
namespace GALVIVO.Store { internal static class Placeholder { } }
namespace GooglePlayGames { internal static class Placeholder { } }
namespace GooglePlayGames.BasicApi { internal static class Placeholder { } }
namespace ObneTo.Gameplay.Data { internal static class Placeholder { } }
namespace ObneTo.Action.Sharks { internal static class Placeholder { } }
namespace ObneTo.Action.Characters.Features.Health { internal static class Placeholder { } }
namespace ObneTo.Messaging { internal static class Placeholder { } }
namespace DataRef.Extensions { internal static class Placeholder { } }
