using System.IO;
using System.Xml.Serialization;

namespace RENSATRA.QQAssistant.Core.Service
{
    /// <summary>
    /// Keeps a service's settings in Config and in a small XML file named after the settings
    /// class. A missing file gives the defaults of T.
    /// </summary>
    public abstract class ConfigService<T> where T : new()
    {
        public static T Config = new T();

        public static void LoadConfig(string dir)
        {
            string file = Path.Combine(dir, typeof(T).Name + ".xml");
            if (!File.Exists(file))
            {
                Config = new T();
                return;
            }
            using (FileStream fs = File.OpenRead(file))
            {
                Config = (T)new XmlSerializer(typeof(T)).Deserialize(fs);
            }
        }

        public static void SaveConfig(string dir)
        {
            using (FileStream fs = File.Create(Path.Combine(dir, typeof(T).Name + ".xml")))
            {
                new XmlSerializer(typeof(T)).Serialize(fs, Config);
            }
        }
    }
}
