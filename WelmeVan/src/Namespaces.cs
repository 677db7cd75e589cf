// Namespaces that files import and that hold nothing of their own.
namespace WelmeVan.Models { }
namespace WelmeVan.Localization { }
namespace WelmeVan.Helper { }
namespace RenvaNia { }
namespace Renlevex.Constants { }
namespace QuameNix.State { }
