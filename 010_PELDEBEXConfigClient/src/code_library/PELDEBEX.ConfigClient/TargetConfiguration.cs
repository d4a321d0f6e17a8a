namespace ConfigClient
{
    using System;

    /// <summary>
    /// A target that answered the configurator's scan
    /// </summary>
    public class TargetConfiguration
    {
        public TargetConfiguration(ConfiguratorClientWrapper.MainConfigurationType configuration)
        {
            IP = string.Join(".", configuration.IP);
            MAC = BitConverter.ToString(configuration.MAC).Replace('-', ':');
        }

        public string IP { get; private set; }

        public string MAC { get; private set; }
    }
}
