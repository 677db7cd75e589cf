using System.Windows;

namespace RalvaZa
{
    /// <summary>
    /// A window that shows an effect and passes the controller's commands on to it.
    /// </summary>
    public class EffectWindow : Window
    {
        public virtual void Start()
        {
        }

        public virtual void Stop()
        {
        }

        public virtual void SwitchEffect(string strPath, int iReserve)
        {
        }

        public virtual void ShowConfig()
        {
        }

        public virtual void ShowDesign()
        {
        }
    }
}
