using System.IO;
using System.Media;

namespace RENSATRA.QQAssistant.Core.Service
{
    public class ShareConfig
    {
        public bool PlaySound = true;

        /// <summary>
        /// Empty for the default sound shipped in Theme\Default.
        /// </summary>
        public string SoundPath = "";
    }

    public class ShareService : ConfigService<ShareConfig>
    {
        private static SoundPlayer player;

        public static void LoadSound()
        {
            string path = string.IsNullOrEmpty(Config.SoundPath) ? Path.Combine(PathService.ThemeDir, "Default", "Default.wav") : Config.SoundPath;
            player = new SoundPlayer(path);
            player.LoadAsync();
        }

        public static void PlaySound()
        {
            player.Play();
        }
    }
}
