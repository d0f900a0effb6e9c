namespace Peltafen.Compliance.Configuration
{
    public interface IAppConfigurationWriter
    {
        /// <summary>
        /// Sets a configuration key (sections separated by ':') to value in the application's
        /// appsettings.json.
        /// </summary>
        void Write(string key, string value);
    }
}
