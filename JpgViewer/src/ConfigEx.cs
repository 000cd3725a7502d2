/*
 * Stores application settings through the ConfigData base, adding booleans kept as "1" or "0",
 * opaque colours built from three numeric channel tags, and fallback defaults for the CSV
 * background flag and the on and off colour channels. getBool and getColor both read through the
 * hiding getValue, so these defaults apply to them too.
 */
using SolLib;
using System.Drawing;

namespace JpgViewer
{
    public class ConfigEx : ConfigData
    {
        public ConfigEx(string AppName) : base(AppName)
        {
        }

        public void SetValue(string Tag, bool Value)
        {
            SetValue(Tag, Value ? "1" : "0");
        }

        public bool getBool(string Tag)
        {
            return "1" == getValue(Tag);
        }

        public Color getColor(string TagR, string TagG, string TagB)
        {
            // int.Parse throws on a stored value that is not a number; with nothing stored for the
            // off tags this yields the colour (255, 164, 164, 164).
            return Color.FromArgb(255, int.Parse(getValue(TagR)), int.Parse(getValue(TagG)), int.Parse(getValue(TagB)));
        }

        /// <summary>
        /// Declared new, so it hides rather than overrides: code that calls through a ConfigData
        /// reference does not get these defaults.
        /// </summary>
        public new string getValue(string Tag)
        {
            string DefValue = string.Empty;
            switch (Tag)
            {
                case Const.SETTINGS_CSV_BG_CHANGE:
                    DefValue = "0";
                    break;
                case Const.SETTINGS_CSV_ON_CHANGE_BGCOLOR_R:
                    DefValue = "255";
                    break;
                case Const.SETTINGS_CSV_ON_CHANGE_BGCOLOR_G:
                    DefValue = "255";
                    break;
                case Const.SETTINGS_CSV_ON_CHANGE_BGCOLOR_B:
                    DefValue = "255";
                    break;
                case Const.SETTINGS_CSV_OFF_CHANGE_BGCOLOR_R:
                    DefValue = "164";
                    break;
                case Const.SETTINGS_CSV_OFF_CHANGE_BGCOLOR_G:
                    DefValue = "164";
                    break;
                case Const.SETTINGS_CSV_OFF_CHANGE_BGCOLOR_B:
                    DefValue = "164";
                    break;
            }
            return base.getValue(Tag, DefValue);
        }
    }
}
