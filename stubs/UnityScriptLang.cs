// Stand-in for the engine's script runtimes: the namespaces that the scripts import and use nothing from.
namespace Boo.Lang { }
namespace UnityScript.Lang { }
