using System.Collections.ObjectModel;
using QuameNix.UI;

namespace CydeRel
{
    /// <summary>
    /// One option of an effect: its key and label, its kind (type as written in the option file,
    /// typeIndex as an EffectType) and the value holder of that kind.
    /// </summary>
    public class EffectConfigItem : ViewModelBase
    {
        private string _key = "";
        private string _type = "";
        private string _text = "";
        private string _defaultValue = "";
        private int _typeIndex = 0;

        public string key { get => _key; set => Set(nameof(key), ref _key, value); }
        public string type { get => _type; set => Set(nameof(type), ref _type, value); }
        public string text { get => _text; set => Set(nameof(text), ref _text, value); }
        public string defaultValue { get => _defaultValue; set => Set(nameof(defaultValue), ref _defaultValue, value); }
        public int typeIndex { get => _typeIndex; set => Set(nameof(typeIndex), ref _typeIndex, value); }

        public checkbox checkboxItem { get; } = new checkbox();
        public color colorItem { get; } = new color();
        public slider sliderItem { get; } = new slider();
        public dropdown dropdownItem { get; } = new dropdown();
        public folderDropdown folderItem { get; } = new folderDropdown();
        public folderSelect folderSelItem { get; } = new folderSelect();
        public font fontItem { get; } = new font();
        public label labelItem { get; } = new label();
        public list listItem { get; } = new list();

        /// <summary>
        /// Sets the value of this item's kind from its text form; text that does not parse for
        /// the kind throws.
        /// </summary>
        public void SetValue(string value)
        {
            switch ((EffectType)typeIndex)
            {
                case EffectType.Title:
                case EffectType.Split:
                    break;
                case EffectType.CheckBox: checkboxItem.value = bool.Parse(value); break;
                case EffectType.Color: colorItem.value = value; break;
                case EffectType.Slider: sliderItem.value = int.Parse(value); break;
                case EffectType.Dropdown: dropdownItem.value = int.Parse(value); break;
                case EffectType.FolderDropdown: folderItem.value = value; break;
                case EffectType.FolderSelect: folderSelItem.value = value; break;
                case EffectType.Font: fontItem.value = value; break;
                case EffectType.List: listItem.SetValue(value); break;
                default: labelItem.value = value; break;
            }
        }

        /// <summary>
        /// The value of this item's kind in its text form; "" for titles and splits.
        /// </summary>
        public string GetValue()
        {
            switch ((EffectType)typeIndex)
            {
                case EffectType.Title:
                case EffectType.Split:
                    return "";
                case EffectType.CheckBox: return checkboxItem.value.ToString();
                case EffectType.Color: return colorItem.value;
                case EffectType.Slider: return sliderItem.value.ToString();
                case EffectType.Dropdown: return dropdownItem.value.ToString();
                case EffectType.FolderDropdown: return folderItem.value;
                case EffectType.FolderSelect: return folderSelItem.value;
                case EffectType.Font: return fontItem.value;
                case EffectType.List: return listItem.GetValue();
                default: return labelItem.value;
            }
        }
    }

    /// <summary>
    /// A colour as HTML text, such as "#FF0000".
    /// </summary>
    public class color : ViewModelBase
    {
        string _value = "";
        public string value { get => _value; set => Set(nameof(value), ref _value, value); }
    }

    public class slider : ViewModelBase
    {
        int _min, _max, _tick, _value;
        public int min { get => _min; set => Set(nameof(min), ref _min, value); }
        public int max { get => _max; set => Set(nameof(max), ref _max, value); }
        public int tick { get => _tick; set => Set(nameof(tick), ref _tick, value); }
        public int value { get => _value; set => Set(nameof(value), ref _value, value); }
    }

    /// <summary>
    /// value is the index of the chosen entry in items.
    /// </summary>
    public class dropdown : ViewModelBase
    {
        int _value;
        public int value { get => _value; set => Set(nameof(value), ref _value, value); }
        public ObservableCollection<string> items { get; } = new ObservableCollection<string>();
    }

    /// <summary>
    /// A file chosen by name (value) from the files in path (the effect's folder joined with
    /// folder) whose extension the filter names.
    /// </summary>
    public class folderDropdown : ViewModelBase
    {
        string _filter = "", _folder = "", _value = "", _path = "";
        public string filter { get => _filter; set => Set(nameof(filter), ref _filter, value); }
        public string folder { get => _folder; set => Set(nameof(folder), ref _folder, value); }
        public string value { get => _value; set => Set(nameof(value), ref _value, value); }
        public string path { get => _path; set => Set(nameof(path), ref _path, value); }
        public ObservableCollection<string> items { get; } = new ObservableCollection<string>();
    }

    /// <summary>
    /// A file chosen anywhere, by its full path; filter is an open-file dialog filter.
    /// </summary>
    public class folderSelect : ViewModelBase
    {
        string _value = "", _filter = "";
        public string value { get => _value; set => Set(nameof(value), ref _value, value); }
        public string filter { get => _filter; set => Set(nameof(filter), ref _filter, value); }
    }

    /// <summary>
    /// A font in the text form of System.Drawing.FontConverter.
    /// </summary>
    public class font : ViewModelBase
    {
        string _value = "";
        public string value { get => _value; set => Set(nameof(value), ref _value, value); }
    }

    public class label : ViewModelBase
    {
        string _value = "";
        public string value { get => _value; set => Set(nameof(value), ref _value, value); }
    }

    /// <summary>
    /// A list of texts, stored as one text joined by separator.
    /// </summary>
    public class list : ViewModelBase
    {
        string _separator = "";
        public string separator { get => _separator; set => Set(nameof(separator), ref _separator, value); }
        public ObservableCollection<listValue> items { get; } = new ObservableCollection<listValue>();

        /// <summary>
        /// Refills items from the joined text, then raises a change of items, so a view bound to
        /// it learns that the whole list was set from code.
        /// </summary>
        public void SetValue(string value)
        {
            items.Clear();
            if (!string.IsNullOrEmpty(value))
            {
                foreach (string part in string.IsNullOrEmpty(separator) ? new[] { value } : value.Split(separator))
                {
                    items.Add(new listValue() { value = part });
                }
            }
            RaisePropertyChanged(nameof(items));
        }

        public string GetValue()
        {
            return string.Join(separator, System.Linq.Enumerable.Select(items, it => it.value));
        }
    }

    public class listValue : ViewModelBase
    {
        string _value = "";
        public string value { get => _value; set => Set(nameof(value), ref _value, value); }
    }
}
