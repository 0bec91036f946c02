/*
 * Namespaces that scripts import with a using line but take nothing from.
 * (No CyraLio.System: inside namespace CyraLio it would hide the System namespace.)
 */
namespace CommonDefine { }
namespace CW2G { }
namespace CWUpdateSystem { }
namespace CWPetSkill { }
namespace CWNet { }
namespace CWModel { }
namespace CWDefine { }
namespace CWConstValues { }
namespace CWCompLib { }
namespace GameHighLib { }
namespace CyraLio.SceneObject.Unit.Community { }
namespace CyraLio.SceneObject.Common { }
namespace CyraLio.Net { }
namespace CyraLio.Blockman { }
namespace CyraLio.Space { }
namespace CyraLio.Core { }
namespace CyraLio.Device { }
namespace CyraLio.Item { }
namespace CyraLio.UI { }
namespace CyraLio.ItemAttr { }
