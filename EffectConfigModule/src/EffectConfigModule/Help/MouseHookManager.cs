using System;

namespace EffectConfigModule.Help
{
    public class MouseHookManager : MouseHook
    {
        /// <summary>
        /// Created on first access; Lazy's default mode builds it once, even across threads.
        /// </summary>
        public static MouseHookManager Instance
        {
            get
            {
                return lazyVM.Value;
            }
        }

        public MouseHookManager() : base(0)
        {

        }

        ~MouseHookManager()
        {

        }

        private static Lazy<MouseHookManager> lazyVM = new Lazy<MouseHookManager>(() =>
        {
            return new MouseHookManager();
        });
    }
}
