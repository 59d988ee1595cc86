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

        /// <summary>
        /// The player reads the file when it plays, so a missing file fails only then.
        /// </summary>
        public static void LoadSound()
        {
            string path = string.IsNullOrEmpty(Config.SoundPath) ? Path.Combine(PathService.ThemeDir, "Default", "Default.wav") : Config.SoundPath;
            player = new SoundPlayer(path);
        }

        public static void PlaySound()
        {
            player.Play();
        }
    }
}
