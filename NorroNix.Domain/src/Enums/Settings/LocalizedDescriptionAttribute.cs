using System;
using System.ComponentModel;
using System.Resources;

namespace NorroNix.Domain.Enums.Settings
{
    /// <summary>
    /// A description read from the resource class by key, in the current UI culture.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly string _resourceKey;
        private readonly ResourceManager _resourceManager;

        public LocalizedDescriptionAttribute(string resourceKey, Type resourceType)
        {
            _resourceKey = resourceKey;
            _resourceManager = new ResourceManager(resourceType);
        }

        public override string Description => _resourceManager.GetString(_resourceKey) ?? _resourceKey;
    }
}
