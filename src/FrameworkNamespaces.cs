// Namespaces of the studio's shared libraries that files import without using any of their types
// here (the debug console's systems and effects, audio, battle passes, analytics, utilities).

namespace MoonBugSystems { }
namespace MoonBugEffects { }
namespace BrivaRo.Audio { }
namespace BrivaRo.Battlepasses { }
namespace BrivaRo.Analytics.Events { }
namespace FF { }
namespace FFLib.Json { }
namespace UsefulCsharpFunctions { }
namespace Utils { }
