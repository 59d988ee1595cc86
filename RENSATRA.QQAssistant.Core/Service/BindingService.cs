/*
 * Keeps the per-user mounting side, saved as BindingConfig.xml by ConfigService.
 */
namespace RENSATRA.QQAssistant.Core.Service
{
    public class BindingConfig
    {
        public DirectionEnum MountDirection = DirectionEnum.QQRight;
    }

    public class BindingService : ConfigService<BindingConfig>
    {
    }
}
