// Stand-ins for CI.QuickSave, MaterialUI and UnityEngine.SceneManagement: the scripts import them
// and use nothing from them.
namespace CI.QuickSave { }
namespace MaterialUI { }
namespace UnityEngine.SceneManagement { }
