/*
 * Holds one checkbox's boolean value, assigned through the base class's Set helper.
 */
using QuameNix.UI;

namespace CydeRel
{
    public class checkbox:ViewModelBase
    {
        bool _value;
        public bool value
        {
            get { return _value; }
            set { Set("value", ref _value, value); }
        }
    }
}
