// Compile-only shim: the WPF members that linked files name only on paths these tests do not
// take (a MessageBox in a catch, the dispatcher of a timer callback), and the namespaces they
// import. Nothing here is called.
using System;

namespace System.Windows
{
    public static class MessageBox
    {
        public static void Show(string text) => throw new NotSupportedException(text);
    }

    public class Application
    {
        public static Application Current => null;
        public ShimDispatcher Dispatcher => null;
    }

    public class ShimDispatcher
    {
        public void InvokeAsync(Action action) => throw new NotSupportedException();
    }
}

namespace EffectConfigModule.Convert { }
namespace EffectConfigModule.SpectrumHelp { }
