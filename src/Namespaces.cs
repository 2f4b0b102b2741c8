// The project's own namespaces that some files import but that nothing declares (the code in them was never
// part of this source). Empty declarations, so the using directives resolve; nothing is used from them.

namespace AlvaVia { }
namespace SDAutoMakeSys { }
namespace SwdApi { }
namespace SwdMessage { }
namespace Mit { }
namespace Mit.JSON { }
namespace Mit2D { }
namespace Mm2DLitJsonExt { }
namespace Utility { }
namespace Net.Lobby { }
namespace AI { }
namespace CallbackDef { }
namespace CallbackDefs { }
namespace CitizenData { }
namespace CombatReplaySystem { }
namespace FlyWay { }
namespace GameDataEnum { }
namespace JsonClassLib { }
namespace RoleBuildingData_ { }
namespace Wiz25DXCore { }
namespace tlbb { }
