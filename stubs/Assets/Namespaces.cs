// Stand-in for the namespaces of the EasyMobile and DarkArtsStudios assets, which the scripts name in
// using directives but take nothing from.
namespace EasyMobile { }
namespace DarkArtsStudios.Utilities { }
