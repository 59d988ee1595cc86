/*
 * Per-user switches kept in FastMenuConfig.xml; without that file EnabelFastMenu is true and
 * FastMenuIsSend false.
 */
namespace RENSATRA.QQAssistant.Core.Service
{
    public class FastMenuConfig
    {
        public bool EnabelFastMenu = true;
        public bool FastMenuIsSend = false;
    }

    public class FastMenuService : ConfigService<FastMenuConfig>
    {
    }
}
