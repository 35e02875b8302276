/*
 * Carries one boolean flag as an IMessage; the constructor sets it, and its public setter still
 * lets it change afterward.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class AtlasShieldEnabledSettingChangedMessage : IMessage
    {
        public AtlasShieldEnabledSettingChangedMessage(bool isShieldEnabled)
        {
            IsShieldEnabled = isShieldEnabled;
        }

        public bool IsShieldEnabled { get; set; }
    }
}
