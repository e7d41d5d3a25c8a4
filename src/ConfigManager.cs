using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace LaunchPadForOBS_5
{
    //Holds the config text of each button of a pad, kept as JSON from "Region;x;y" to the text in the file it was loaded from
    public class ConfigManager
    {
        private string path;
        private Dictionary<string, string> configs = new Dictionary<string, string>();

        public void Load(string path)
        {
            this.path = path;
            configs = new Dictionary<string, string>();
            if (File.Exists(path))
            {
                configs = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? configs;
            }
        }

        //"" for a button with no config
        public string GetConfig(KeyValuePair<string, Point> button)
        {
            return configs.TryGetValue(Key(button), out string config) ? config : "";
        }

        //"" removes the button's config; the file is written when one was loaded
        public void Apply(KeyValuePair<string, Point> button, string config)
        {
            if (config == "")
            {
                configs.Remove(Key(button));
            }
            else
            {
                configs[Key(button)] = config;
            }
            if (path != null)
            {
                File.WriteAllText(path, JsonConvert.SerializeObject(configs));
            }
        }

        private static string Key(KeyValuePair<string, Point> button)
        {
            return button.Key + ";" + button.Value.X + ";" + button.Value.Y;
        }
    }
}
